// Stand-in for UnityEngine's animation (Animation and its states, AnimationClip, Animator, AnimationCurve): nothing
// moves; a playing state's time runs on the game clock at its speed, and a curve evaluates as Unity's does
// (cubic Hermite between keys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public sealed class AnimationState
    {
        private float m_Time;
        private double m_Since;
        private float m_Speed = 1f;
        internal bool m_Playing;

        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled { get => m_Playing; set { time = time; m_Playing = value; } }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float speed { get => m_Speed; set { time = time; m_Speed = value; } }
        public float time
        {
            get => m_Playing ? m_Time + (float)(Time.timeAsDouble - m_Since) * m_Speed : m_Time;
            set { m_Time = value; m_Since = Time.timeAsDouble; }
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        private AnimationClip m_Clip;

        public AnimationClip clip { get => m_Clip; set { m_Clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); } }
        public WrapMode wrapMode { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying => m_States.Any(s => s.m_Playing && (s.wrapMode is WrapMode.Loop or WrapMode.PingPong or WrapMode.ClampForever || wrapMode is WrapMode.Loop or WrapMode.PingPong or WrapMode.ClampForever || s.time < s.length));
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName) => m_States.Add(new AnimationState(clip, newName));
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool Play() => m_Clip != null && Play(m_Clip.name);
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in m_States) if (s != state) s.m_Playing = false;
            state.time = 0f;
            state.enabled = true;
            return true;
        }
        public void Stop() { foreach (var s in m_States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        /// <summary>
        /// Empty here: Unity's Sample applies the current states' poses to the object, but this
        /// stub moves nothing.
        /// </summary>
        public void Sample() { }
    }

    public sealed class Animator : Behaviour
    {
        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        internal string m_State;
        /// <summary>
        /// Play only records the state name and SetTrigger only adds the name to a set; no
        /// controller runs, so no state changes and no trigger is consumed, unlike Unity's
        /// Animator.
        /// </summary>
        public void Play(string stateName) => m_State = stateName;
        public void SetTrigger(string name) => m_Triggers.Add(name);
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? Array.Empty<Keyframe>(); }
        public int length => keys.Length;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        /// <summary>
        /// Unity gives a single-key curve when both times are equal; this stub has no such check,
        /// so the slope becomes infinite or NaN.
        /// </summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                var dt = b.time - a.time;
                var t = dt > 0f ? (time - a.time) / dt : 0f;
                float t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
