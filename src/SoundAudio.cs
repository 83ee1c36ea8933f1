/*
 * Keeps the last loaded sound for replay, using an AudioSource that must already be on the object.
 * PlayAsyncAudio loads a clip through ResourcesManager and, when one arrives, makes it the only
 * stored clip and plays it. PlayAudioClip replays a stored clip by index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 选中物体的音效（展柜中点击时重播）
/// </summary>
public class SoundAudio : MonoBehaviour
{
    private AudioSource audioSource;
    private List<AudioClip> audioClips = new List<AudioClip>();

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// 从已下载的 AssetBundle 异步加载音效，保存并播放（替换之前保存的音效）
    /// </summary>
    public void PlayAsyncAudio(string assetBundleKey, string assetBundleElementName)
    {
        StartCoroutine(ResourcesManager.Instance.LoadFileFromAssetBundleAsync<AudioClip>(assetBundleKey, assetBundleElementName, obj =>
        {
            AudioClip clip = obj as AudioClip;
            // When the load gives no clip, the previous stored clip is kept.
            if (clip != null)
            {
                audioClips.Clear();
                audioClips.Add(clip);
                PlayAudioClip(0);
            }
        }));
    }

    public void PlayAudioClip(int index)
    {
        // The list holds at most one clip, so only index 0 plays; larger indexes are ignored.
        if (index < audioClips.Count)
        {
            audioSource.clip = audioClips[index];
            audioSource.Play();
        }
    }

    public void StopAudioClip()
    {
        audioSource.Stop();
    }

    public void ClearAudioClip()
    {
        audioClips.Clear();
        audioSource.clip = null;
    }
}
