// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and WrapMode (Unity 4 API shape), written from their callers in this project.
// Inert legacy animation: the clips and states are kept, nothing moves, and nothing reports playing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object {
        public AnimationClip() { }
        public float length { get; internal set; }
    }

    public class AnimationState {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; speed = 1f; length = clip != null ? clip.length : 0f; }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float speed { get; set; }
        public float time { get; set; }
        public float length { get; private set; }
        public WrapMode wrapMode { get; set; }
    }

    public class Animation : Behaviour, IEnumerable {
        List<AnimationState> states = new List<AnimationState>();

        public Animation() { playAutomatically = true; }

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; }

        // The state of that name, or null.
        public AnimationState this[string name] {
            get { foreach (AnimationState s in states) if (s.name == name) return s; return null; }
        }

        public void AddClip(AnimationClip clip, string newName) {
            AnimationState old = this[newName];
            if (old != null) states.Remove(old);
            states.Add(new AnimationState(clip, newName));
        }

        public int GetClipCount() { return states.Count; }
        public IEnumerator GetEnumerator() { return new List<AnimationState>(states).GetEnumerator(); }

        // Legacy animation is not played: it starts and is over at once.
        public bool Play() { return clip != null; }
        public bool Play(string animation) { return this[animation] != null; }
        public void CrossFade(string animation, float fadeLength) { }
        public void Blend(string animation) { }
        public void Stop() { }
        public bool IsPlaying(string name) { return false; }
    }
}
