/*
 * Wraps one AudioSource, created in Awake on the same object, behind pass-through properties for
 * pooled sound effects. Play activates the object, and for non-looping clips a coroutine later
 * deactivates it and appends it to Audiomanager's Pool for reuse.
 */
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic;
using UnityEngine;
using System.Collections;

public class AudioSoundEffect : MonoBehaviour
{
    private AudioSource s;

    private void Awake()
    {
        s = gameObject.AddComponent<AudioSource>();
    }

    public AudioClip clip { get { return s.clip; } set { s.clip = value; } }
    public float spatialBlend { get { return s.spatialBlend; } set { s.spatialBlend = value; } }
    public AudioRolloffMode rolloffMode { get { return s.rolloffMode; } set { s.rolloffMode = value; } }
    public float maxDistance { get { return s.maxDistance; } set { s.maxDistance = value; } }
    public float minDistance { get { return s.minDistance; } set { s.minDistance = value; } }
    /// <summary>
    /// The setter multiplies by the global SoundVolume, so the getter returns the scaled value
    /// rather than the one assigned.
    /// </summary>
    public float volume { get { return s.volume; } set { s.volume = value * Audiomanager.SoundVolume; } }
    public float Pitch { get { return s.pitch; } set { s.pitch = value; } }
    public float Time { get { return s.time; } set { s.time = value; } }

    public void Play(bool loop = false)
    {
        gameObject.SetActive(true);
        s.loop = loop;
        // Cancels a return to the pool still pending from an earlier play, so a reused effect is
        // not queued twice or deactivated mid-sound.
        StopAllCoroutines();
        s.Play();

        if (!loop)
            StartCoroutine(AddToPool(s.clip.length + 0.5f));
    }

    private IEnumerator AddToPool(float time)
    {
        // Scaled time: the wait, including the 0.5 s past the clip length, stalls while
        // Time.timeScale is 0.
        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
        Audiomanager.Instance.Pool.AddLast(this);
    }

    public void Stop()
    {
        s.Stop();
    }
}
