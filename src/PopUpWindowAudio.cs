/*
 * Plays clips that ResourcesManager loads by bundle key and element name, on an AudioSource this
 * component adds itself. AddAsyncAudioList queues a pair and makes sure a single queue coroutine
 * is running; that coroutine loads and plays each clip, then waits for it to end before the next.
 * PlayAsyncAudio loads and plays at once on the same source, cutting into whatever is playing.
 * StopAudioClip ends all coroutines and playback but keeps the queue, and Clear empties the queue
 * and the clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 弹出框音频：名称与详情音频依次播放，切换详情时立即播放
/// </summary>
public class PopUpWindowAudio : MonoBehaviour
{
    private AudioSource audioSource;
    private Queue<string[]> audioQueue = new Queue<string[]>();   //待播放的 {assetBundleKey, assetBundleElementName}
    private Coroutine queueCoroutine;

    void Awake()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// 加入播放队列，在之前的音频播放完后播放
    /// </summary>
    public void AddAsyncAudioList(string assetBundleKey, string assetBundleElementName)
    {
        audioQueue.Enqueue(new string[] { assetBundleKey, assetBundleElementName });
        // A null queueCoroutine means no drain is running, so only one coroutine ever works
        // through the queue.
        if (queueCoroutine == null)
        {
            queueCoroutine = StartCoroutine(PlayQueue());
        }
    }

    /// <summary>
    /// 立即加载并播放
    /// </summary>
    public void PlayAsyncAudio(string assetBundleKey, string assetBundleElementName)
    {
        StartCoroutine(LoadAndPlay(assetBundleKey, assetBundleElementName));
    }

    public void StopAudioClip()
    {
        StopAllCoroutines();
        // Without this reset, later AddAsyncAudioList calls would never restart the drain. Items
        // left in the queue play when the next one is added.
        queueCoroutine = null;
        audioSource.Stop();
    }

    public void Clear()
    {
        audioQueue.Clear();
        audioSource.clip = null;
    }

    private IEnumerator PlayQueue()
    {
        while (audioQueue.Count > 0)
        {
            string[] item = audioQueue.Dequeue();
            yield return StartCoroutine(LoadAndPlay(item[0], item[1]));
            // If loading gave no clip, the source is not playing and the next item starts at once.
            // A clip started meanwhile by PlayAsyncAudio is also waited out.
            while (audioSource.isPlaying)
            {
                yield return null;
            }
        }
        queueCoroutine = null;
    }

    private IEnumerator LoadAndPlay(string assetBundleKey, string assetBundleElementName)
    {
        AudioClip clip = null;
        yield return StartCoroutine(ResourcesManager.Instance.LoadFileFromAssetBundleAsync<AudioClip>(assetBundleKey, assetBundleElementName, obj =>
        {
            clip = obj as AudioClip;
        }));
        // A clip that fails to load is skipped without a message, and the previous clip stays set.
        if (clip != null)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }
}
