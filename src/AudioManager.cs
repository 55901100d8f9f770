/*
 * Plays one clip a second after it is requested, through a single serialized AudioSource; Play and
 * Stop both cancel any clip still waiting and halt what the source is playing.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    [SerializeField] private AudioSource _audioSource = null;

    private Coroutine _playDelayedCoroutine = null;

    public void Play(AudioClip audioClip)
    {
        // Cancels a still-pending delayed clip, so only the latest request plays.
        Stop();

        _playDelayedCoroutine = StartCoroutine(PlayDelayedCoroutine(audioClip));
    }

    public void Stop()
    {
        if (_playDelayedCoroutine != null)
        {
            StopCoroutine(_playDelayedCoroutine);
        }

        if (_audioSource.isPlaying)
        {
            _audioSource.Stop();
        }
    }

    private IEnumerator PlayDelayedCoroutine(AudioClip audioClip)
    {
        yield return new WaitForSeconds(1f);

        if (_audioSource.isPlaying)
        {
            _audioSource.Stop();
        }

        _audioSource.PlayOneShot(audioClip);
    }
}
