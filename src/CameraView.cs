/*
 * Holds one distance, upperDistance, for other code to read through Instance, which points at the
 * last CameraView to wake.
 */
using UnityEngine;

/// <summary>
/// 记录地球相机自适应前到目标的距离
/// </summary>
public class CameraView : MonoBehaviour
{
    private static CameraView _Instance;
    public float upperDistance;

    public static CameraView Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
    }
}
