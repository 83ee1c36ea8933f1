/*
 * Holds the asset paths for one clickable object. Description texts pair by index with audio
 * clips, and single flag, sign and sound audio paths sit beside them. selectGameObject gives the
 * object itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 可点击物体的资源路径（AssetBundle 中的资源路径，如 Assets/earth/mode0_data/text/france.txt）
/// </summary>
[DisallowMultipleComponent]
public class EarthDataPath : MonoBehaviour
{
    [Header("说明文本")]
    public List<string> descriptionPath = new List<string>();
    [Header("说明音频（与说明文本一一对应）")]
    public List<string> audioPath = new List<string>();
    public string flagPath = string.Empty;
    public string signAudioPath = string.Empty;
    public string soundAudioPath = string.Empty;

    private GameObject _selectGameObject;
    public GameObject selectGameObject
    {
        get
        {
            return _selectGameObject;
        }
    }
    void Start()
    {
        // Before Start has run, selectGameObject returns null.
        _selectGameObject = gameObject;
    }
}
