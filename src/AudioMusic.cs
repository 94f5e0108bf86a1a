/*
 * Plays music from Resources/Audio/Music with crossfades and loops. Each track gets two
 * AudioSources on this object, and Play alternates between them so a restart of the same track
 * overlaps the old copy's tail. Play pushes the previous source onto FadingOut. Update lowers the
 * fading sources while raising the current one toward half of Audiomanager.MusicVolume. For tracks
 * listed in LoopPoints, a coroutine calls Play on the same track again after that many real
 * seconds.
 */
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioMusic : MonoBehaviour
{
    private AudioSource Playing;
    public Dictionary<string, float> LoopPoints;
    private Coroutine LoopCoroutine;

    private string _currentlyPlaying;

    private Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
    private Dictionary<string, AudioSource> sources2 = new Dictionary<string, AudioSource>();
    private List<AudioSource> FadingOut = new List<AudioSource>();
    private float _transitionSpeed = 1;
    private bool _fadeOut = true;

    public void Update()
    {
        // Clears slots nulled by the loop below in the previous frame; nulling instead of removing
        // keeps indices stable while iterating.
        FadingOut.RemoveAll(source => source == null);

        for (int i = 0; i < FadingOut.Count; i++)
        {
            if (_fadeOut)
            {
                // Scaled so a source at full music level reaches zero in _transitionSpeed seconds:
                // MusicVolume 0.5 and speed 4 give 0.0625 per second, taking 0.25 to 0 in 4 s.
                FadingOut[i].volume -= Audiomanager.MusicVolume * 0.5f * Time.unscaledDeltaTime / _transitionSpeed;
            }
            // With _fadeOut false the old source keeps its volume and leaves the list only once
            // its clip stops playing.
            if (FadingOut[i].volume <= 0.01f || !FadingOut[i].isPlaying)
            {
                FadingOut[i].enabled = false;
                FadingOut[i] = null;
            }
        }
        if (Playing != null)
        {
            // Rises at 1/_transitionSpeed per second: 0.25 per second at the default 4, but 100
            // per second for loop restarts at 0.01, so those reach full level almost at once.
            Playing.volume = Mathf.MoveTowards(Playing.volume, Audiomanager.MusicVolume * 0.5f, Time.unscaledDeltaTime / _transitionSpeed);
        }
    }

    public void Play(string musicTrack, float transitionSpeed = 4f, bool fadeOutLast = true)
    {
        // First call only: builds the loop-point table in seconds and destroys any AudioSources
        // already on this object, so only the pairs created below remain.
        if (LoopPoints == null)
        {
            LoopPoints = new Dictionary<string, float>();

            LoopPoints.Add("Fish Class 1 - Attack", 50.265f);
            LoopPoints.Add("Fish Class 1 - Explore", 113.953f);
            LoopPoints.Add("Fish Class 2 - Attack", 50.076f);
            LoopPoints.Add("Fish Class 2 - Explore", 128.296f);
            LoopPoints.Add("Fish Class 3 - Attack", 49.326f);
            LoopPoints.Add("Fish Class 3 - Explore", 105.25f);
            LoopPoints.Add("testloop", 2.571f);
            LoopPoints.Add("Menu", 52.000f);

            foreach (var item in GetComponents<AudioSource>())
            {
                Destroy(item);
            }
        }

        _transitionSpeed = transitionSpeed;

        if (Playing != null)
            FadingOut.Add(Playing);

        _currentlyPlaying = musicTrack;

        if (!sources.ContainsKey(musicTrack))
        {
            //1
            AudioSource s = gameObject.AddComponent<AudioSource>();
            s.clip = Resources.Load<AudioClip>("Audio/Music/" + musicTrack);
            s.spatialBlend = 0;
            s.dopplerLevel = 0;
            s.enabled = false;
            s.volume = 0;
            s.loop = false;
            s.enabled = false;
            sources.Add(musicTrack, s);


            //2
            AudioSource s2 = gameObject.AddComponent<AudioSource>();
            s2.clip = Resources.Load<AudioClip>("Audio/Music/" + musicTrack);
            s2.spatialBlend = 0;
            s2.dopplerLevel = 0;
            s2.enabled = false;
            s2.volume = 0;
            s2.loop = false;
            s2.enabled = false;
            sources2.Add(musicTrack, s2);
        }
        // Alternates the pair: if this track's first source is current, the second takes over,
        // otherwise the first does.
        if (sources[musicTrack] == Playing)
            Playing = sources2[musicTrack];
        else
            Playing = sources[musicTrack];

        Playing.enabled = true;
        Playing.Play();
        // Applies to every source in FadingOut, not only the one just added.
        _fadeOut = fadeOutLast;

        if (LoopCoroutine != null)
            StopCoroutine(LoopCoroutine);
        if (LoopPoints.ContainsKey(musicTrack))
            LoopCoroutine = StartCoroutine(LoopThis(musicTrack, LoopPoints[musicTrack]));

        // A source chosen again while still fading out, as when switching from A to B and quickly
        // back to A, must leave FadingOut or Update would fade the new current track.
        if (FadingOut.Contains(Playing))
            FadingOut.Remove(Playing);
    }

    private IEnumerator LoopThis(string songName, float time)
    {
        // Realtime wait, so loop timing ignores Time.timeScale.
        yield return new WaitForSecondsRealtime(time);

        Play(songName, .01f, false);
    }
}
