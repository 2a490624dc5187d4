// Stand-in for the Unity engine: AudioSource/AudioClip (what is playing, no sound) and Animator
// with clips whose names and lengths the scene sets (no animation is computed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Models playback as flags and a start time on Engine.time, producing no sound or animation:
    /// AudioSource reports isPlaying until clip length divided by pitch has elapsed unless looping,
    /// and Animator only keeps the last state name played.
    /// </summary>
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
        public int samples => (int)(length * frequency);
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public bool playOnAwake = true;
        public float volume = 1f, pitch = 1f;
        [NonSerialized] bool playing, paused;
        [NonSerialized] double startedAt;
        [NonSerialized] AudioClip lastOneShot;

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null || !isActiveAndEnabled) return false;
                if (!loop && clip.length > 0 && Engine.time - startedAt >= clip.length / Math.Max(pitch, 0.01f)) playing = false;
                return playing;
            }
        }
        public float time { get => playing ? (float)(Engine.time - startedAt) : 0f; set => startedAt = Engine.time - value; }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = clip != null; paused = false; startedAt = Engine.time;
        }
        /// <summary>
        /// The delay is ignored here, unlike Unity, which delays the start by that many samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayOneShot(AudioClip c) { lastOneShot = c; }
        public void PlayOneShot(AudioClip c, float volumeScale) { lastOneShot = c; }
        public void Pause() { if (isPlaying) { playing = false; paused = true; } }
        public void UnPause() { if (paused) { playing = true; paused = false; } }
        public void Stop() { playing = paused = false; }

        internal override void EngineOnEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineOnDisable() { playing = false; }
        internal string Describe() => isPlaying ? clip.name : null;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 30f;
        public bool legacy { get; set; }
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [NonSerialized] string state;
        [NonSerialized] bool playing;

        // Scene helper: adds a clip (state) with its length to this animator's controller.
        public AnimationClip AddClip(string name, float length)
        {
            if (runtimeAnimatorController == null) runtimeAnimatorController = new RuntimeAnimatorController { name = this.name };
            var clip = new AnimationClip(name, length);
            var list = new List<AnimationClip>(runtimeAnimatorController.animationClips) { clip };
            runtimeAnimatorController.animationClips = list.ToArray();
            return clip;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        /// <summary>
        /// layer and normalizedTime are ignored in this stub, unlike Unity, which uses them.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; playing = true; }
        public void Stop() { playing = false; }
        public void StartPlayback() { playing = true; }
        public void StopPlayback() { playing = false; }
        public bool isPlaying => playing && isActiveAndEnabled;
        public string currentState => state;
        internal override void EngineOnDisable() { playing = false; }
        internal string Describe() => isPlaying ? state : null;
    }
}
