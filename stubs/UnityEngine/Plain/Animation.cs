// Stand-in for UnityEngine.Animation (Unity engine): keeps its clips, a state per name (made on
// first use, so every name has one) and what is set on it; playing only marks states.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        [NonSerialized] private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        /// <summary>The state of the named clip, made on first use.</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!_states.TryGetValue(name, out AnimationState state))
                {
                    _states[name] = state = new AnimationState { name = name };
                }
                return state;
            }
        }

        /// <summary>A clip added under the name, or the default clip if it has the name; else null.</summary>
        public AnimationClip GetClip(string name)
        {
            if (_clips.TryGetValue(name, out AnimationClip found))
            {
                return found;
            }
            return clip != null && clip.name == name ? clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _clips[newName] = clip;
        }

        /// <summary>Plays the default clip; false when there is none.</summary>
        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        /// <summary>Plays the named clip and stops the others of its layer.</summary>
        public bool Play(string animation)
        {
            CrossFade(animation, 0f);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            AnimationState target = this[animation];
            foreach (AnimationState state in _states.Values)
            {
                if (state != target && state.layer == target.layer)
                {
                    state.enabled = false;
                    state.weight = 0f;
                }
            }
            target.enabled = true;
            target.weight = 1f;
        }

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState state = this[animation];
            state.enabled = true;
            state.weight = targetWeight;
        }

        /// <summary>Stops and rewinds every state.</summary>
        public void Stop()
        {
            foreach (AnimationState state in _states.Values)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public void Sample()
        {
        }

        public bool IsPlaying(string name)
        {
            return _states.TryGetValue(name, out AnimationState state) && state.enabled;
        }
    }
}
