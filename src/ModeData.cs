using UnityEngine;

/// <summary>
/// 模式按钮对应的模式名
/// </summary>
public class ModeData : MonoBehaviour
{
    public string modeName;
}
