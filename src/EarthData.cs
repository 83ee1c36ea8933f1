/*
 * Holds content assets set in the inspector for one object: description texts, audio clips and a
 * texture. It also exposes the object it sits on.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class EarthData : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    public int descriptionsSize = 1;
    [Header("说明文本 1详细 2概况 3国旗")]
    public List<TextAsset> descriptions = new List<TextAsset>();
    [HideInInspector]
    [SerializeField]
    public int audioSize = 1;
    [Header("音频文件 1名称 2详细 3效果")]
    public List<AudioClip> audios = new List<AudioClip>();

    public Texture2D texture;

    private GameObject _selectGameObject;
    /// <summary>
    /// Returns null until Start has run, since only Start assigns the backing field.
    /// </summary>
    public GameObject selectGameObject
    {
        get
        {
            return _selectGameObject;
        }
    }
    void Start()
    {
        _selectGameObject = gameObject;
    }
}
