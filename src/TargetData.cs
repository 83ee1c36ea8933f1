using UnityEngine;

/// <summary>
/// 识别图在地球仪上的经纬度
/// </summary>
public class TargetData : MonoBehaviour
{
    public float longitude;
    public float latitude;
}
