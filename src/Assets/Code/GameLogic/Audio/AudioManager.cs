/*
 * Central audio singleton. In play mode, Awake restores music and sound volumes from PlayerPrefs,
 * using 0.5 if unset. It then indexes every AudioClip under Resources/Audio by name and starts the
 * "Menu" track on Music. PlaySoundEffect hands out AudioSoundEffect objects, reusing ones that
 * returned themselves to Pool before creating new children. OnDestroy writes both volumes back to
 * PlayerPrefs.
 */
using Assets.Code.Generic;
using Assets.Code.GameLogic.Audio;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Code.GameLogic.Audio
{
    public class Audiomanager : Monosingleton<Audiomanager>
    {

        /// <summary>
        /// Keyed by clip name, so Add in Awake throws if two clips under Resources/Audio share a
        /// name.
        /// </summary>
        private Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

        /// <summary>
        /// Static, so AudioMusic and AudioSoundEffect read the volumes through the class without an
        /// instance.
        /// </summary>
        public static float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;


            }
        }

        public static float SoundVolume { get; set; }

        private static float _musicVolume;

        public AudioMusic Music;

        /// <summary>
        /// Idle effects queued by AudioSoundEffect once a non-looping clip ends; taken from the
        /// front here and appended at the back there, so reuse is first in, first out.
        /// </summary>
        public LinkedList<AudioSoundEffect> Pool = new LinkedList<AudioSoundEffect>();

        protected override void Awake()
        {
            base.Awake();

            if (Application.isPlaying)
            {
                MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
                SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 0.5f);

                //Audio loader
                var clips = Resources.LoadAll<AudioClip>("Audio");
                foreach (var clip in clips)
                {
                    _clips.Add(clip.name, clip);
                }

                Music.Play("Menu");
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetFloat("SoundVolume", SoundVolume);
        }

        public AudioSoundEffect PlaySoundEffect(string name, float volume = 1, bool loop = false)
        {
            // Reuses the positional overload, then sets spatialBlend to 0, overriding the 1 set
            // there so the sound is heard the same wherever the listener is.
            AudioSoundEffect effect = PlaySoundEffect(name, Vector3.zero, volume, loop);
            effect.spatialBlend = 0;
            return effect;
        }

        public AudioSoundEffect PlaySoundEffect(string name, Vector3 pos, float volume = 1, bool loop = false)
        {
            AudioSoundEffect effect = null;

            // Destroyed pooled objects compare equal to null under Unity's == operator, so the
            // loop discards them and takes the next one, creating a new child only when the pool
            // is empty.
            while (effect == null)
            {
                if (Pool.Count > 0)
                {
                    effect = Pool.First.Value;
                    Pool.RemoveFirst();
                }
                else
                {
                    var go = new GameObject("sound");
                    go.transform.parent = gameObject.transform;
                    effect = go.AddComponent<AudioSoundEffect>();
                }
            }

            effect.transform.parent = gameObject.transform;
            effect.transform.position = pos;

            try
            {
                effect.clip = _clips[name];
            }
            catch (KeyNotFoundException ex)
            {
                // A missing name is logged instead of thrown, and the effect plays no clip.
                effect.clip = null;
                Debug.LogError("Not found audio: " + name);
                Debug.LogException(ex);
            }

            // Halts whatever a reused source was still playing before its time and pitch are
            // reset.
            effect.Stop();

            effect.Time = 0;
            effect.Pitch = 1;
            // Positional defaults: full 3D blend with linear falloff reaching silence 7 units from
            // the listener.
            effect.spatialBlend = 1;
            effect.rolloffMode = AudioRolloffMode.Linear;
            effect.maxDistance = 7;
            effect.volume = volume * SoundVolume;
            effect.Play(loop);
            return effect;
        }
    }
}
