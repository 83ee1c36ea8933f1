/*
 * PopUp flips the panel between shown and hidden, so one call opens the mode bar and the next
 * closes it. Instance is the last component to wake.
 */
using UnityEngine;

/// <summary>
/// 模式选择栏的弹出与收起
/// </summary>
public class ModeSelectBarAnimation : MonoBehaviour
{
    private static ModeSelectBarAnimation _Instance;
    public GameObject panel;

    public static ModeSelectBarAnimation Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
    }

    public void PopUp()
    {
        panel.SetActive(!panel.activeSelf);
    }
}
