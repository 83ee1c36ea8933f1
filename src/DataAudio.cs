/*
 * Plays a clip on the AudioSource of this object, optionally after a delay. PlayAudioClip sets the
 * clip and starts a wait coroutine, and StopAudioClip cancels that wait and stops playback.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 场景音效（地球仪放到识别图上的提示音）
/// </summary>
public class DataAudio : MonoBehaviour
{
    private static DataAudio _Instance;
    private AudioSource audioSource;

    public static DataAudio Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayAudioClip(AudioClip clip, float delay)
    {
        audioSource.clip = clip;
        StartCoroutine(PlayDelayed(delay));
    }

    public void StopAudioClip()
    {
        // This cancels every pending delayed play, not only the latest one.
        StopAllCoroutines();
        audioSource.Stop();
    }

    private IEnumerator PlayDelayed(float delay)
    {
        // With a delay of zero or less, Play runs inside the StartCoroutine call, before
        // PlayAudioClip returns.
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        audioSource.Play();
    }
}
