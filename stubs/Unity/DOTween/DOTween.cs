// Stand-in for DOTween (Demigiant, namespace DG.Tweening): tweens of floats, vectors and colours through a getter and a
// setter, sequences, eases, loops, links to a GameObject, and the shortcuts the scripts use. Tweens run over the player
// loop: a hidden "[DOTween]" object's Update advances them by Time.deltaTime, so a tween starts on the next frame (reading
// its start value then), sets eased values while it runs, and calls OnComplete when its last loop ends.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Runs the tweens: the component on the hidden object that the player loop updates.</summary>
    [AddComponentMenu("")]
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() => TweenManager.Update(Time.deltaTime);
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> s_Active = new List<Tween>();
        private static DOTweenComponent s_Component;

        internal static void Add(Tween tween)
        {
            if (s_Component == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Component = go.AddComponent<DOTweenComponent>();
            }
            s_Active.Add(tween);
        }

        internal static void Remove(Tween tween) => s_Active.Remove(tween);

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in s_Active.ToArray())
            {
                if (tween.active && tween.sequenceParent == null)
                    tween.Step(deltaTime);
            }
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in s_Active.ToArray())
            {
                if (tween.active && tween.sequenceParent == null && Equals(tween.target, target))
                {
                    tween.DoKill(complete);
                    count++;
                }
            }
            return count;
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear = 1,
        InOutSine = 4,
        OutQuad = 6,
        InOutCubic = 10,
        InQuart = 11,
        OutQuart = 12,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public enum LinkBehaviour
    {
        KillOnDisable = 5,
        KillOnDestroy = 6,
        CompleteOnDisable = 7,
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onPlay;

        internal object target;
        internal Sequence sequenceParent;
        internal Ease ease;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal GameObject linkTarget;
        internal LinkBehaviour linkBehaviour;

        private bool m_Playing = true;
        private bool m_PlayCallbackDue = true;
        private bool m_Started;
        private float m_Elapsed;
        private int m_CompletedLoops;
        private bool m_Complete;

        public bool active { get; internal set; } = true;

        internal abstract float Duration { get; }

        protected Tween(Ease defaultEase)
        {
            ease = defaultEase;
            TweenManager.Add(this);
        }

        internal void Step(float deltaTime)
        {
            if (!ReferenceEquals(linkTarget, null))
            {
                if (linkTarget == null)
                {
                    Despawn();
                    return;
                }
                if (!linkTarget.activeInHierarchy)
                {
                    if (linkBehaviour == LinkBehaviour.KillOnDisable)
                    {
                        Despawn();
                        return;
                    }
                    if (linkBehaviour == LinkBehaviour.CompleteOnDisable)
                    {
                        Complete();
                        return;
                    }
                }
            }
            if (!m_Playing)
                return;
            if (m_PlayCallbackDue)
            {
                m_PlayCallbackDue = false;
                onPlay?.Invoke();
                if (!active)
                    return;
            }
            Advance(deltaTime);
        }

        /// <summary>Moves the tween on by deltaTime, through its loops, and completes it after the last.</summary>
        private void Advance(float deltaTime)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            float duration = Duration;
            m_Elapsed += deltaTime;
            while (duration > 0 && m_Elapsed >= duration && (loops < 0 || m_CompletedLoops < loops - 1))
            {
                m_Elapsed -= duration;
                m_CompletedLoops++;
                if (loopType == LoopType.Restart)
                    Apply(0f);
            }
            if (loops >= 0 && m_CompletedLoops >= loops - 1 && m_Elapsed >= duration)
            {
                Complete();
                return;
            }
            Apply(duration > 0 ? m_Elapsed / duration : 1f);
        }

        /// <summary>Sets the values for the position 0..1 within the current loop (a Yoyo runs odd loops backwards).</summary>
        private void Apply(float loopPosition)
        {
            float position = loopType == LoopType.Yoyo && m_CompletedLoops % 2 == 1 ? 1f - loopPosition : loopPosition;
            Goto(EaseFunctions.Evaluate(ease, position));
        }

        internal abstract void Startup();

        internal abstract void Goto(float easedPosition);

        /// <summary>Used by a sequence for its children: starts the tween when first reached and sets it at its local time.</summary>
        internal void GotoTime(float time)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            float duration = Duration;
            // A child's time is clamped to one loop, so a child with several loops plays once and
            // then holds its end value for the rest of the span AddAtEnd reserved for its loops,
            // and Yoyo is not applied. DOTween instead replays each loop of a nested tween.
            Goto(EaseFunctions.Evaluate(ease, duration > 0 ? Mathf.Clamp01(time / duration) : 1f));
        }

        internal void Complete()
        {
            if (m_Complete || !active)
                return;
            m_Complete = true;
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            int lastLoop = loops < 0 ? 0 : loops - 1;
            bool endsBackwards = loopType == LoopType.Yoyo && lastLoop % 2 == 1;
            Goto(EaseFunctions.Evaluate(ease, endsBackwards ? 0f : 1f));
            onComplete?.Invoke();
            Despawn();
        }

        internal void DoKill(bool complete)
        {
            if (!active)
                return;
            if (complete)
            {
                Complete();
                return;
            }
            Despawn();
        }

        internal virtual void Despawn()
        {
            active = false;
            TweenManager.Remove(this);
        }

        internal void SetPlaying(bool playing)
        {
            if (playing && !m_Playing)
                m_PlayCallbackDue = true;
            m_Playing = playing;
        }
    }

    /// <summary>A tween of one value from what the getter gives at its start to an end value.</summary>
    public class Tweener : Tween
    {
        private readonly float m_Duration;
        private readonly Action m_Startup;
        private readonly Action<float> m_Goto;

        internal Tweener(float duration, Action startup, Action<float> gotoPosition) : base(Ease.OutQuad)
        {
            m_Duration = duration;
            m_Startup = startup;
            m_Goto = gotoPosition;
        }

        internal override float Duration => m_Duration;

        internal override void Startup() => m_Startup();

        internal override void Goto(float easedPosition) => m_Goto(easedPosition);
    }

    /// <summary>Tweens and intervals played one after another.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> m_Items = new List<(float, Tween)>();
        private float m_Duration;

        internal Sequence() : base(Ease.Linear) { }

        internal override float Duration => m_Duration;

        internal void AddAtEnd(Tween tween)
        {
            if (tween != null)
            {
                tween.sequenceParent = this;
                m_Items.Add((m_Duration, tween));
                m_Duration += tween.Duration * Math.Max(1, tween.loops);
            }
        }

        internal void AddInterval(float interval, bool atStart)
        {
            if (!atStart)
            {
                m_Duration += interval;
                return;
            }
            for (int i = 0; i < m_Items.Count; i++)
                m_Items[i] = (m_Items[i].start + interval, m_Items[i].tween);
            m_Duration += interval;
        }

        internal override void Startup() { }

        internal override void Despawn()
        {
            base.Despawn();
            foreach ((float _, Tween tween) in m_Items)
                tween.Despawn();
        }

        internal override void Goto(float easedPosition)
        {
            float time = easedPosition * m_Duration;
            foreach ((float start, Tween tween) in m_Items)
            {
                // Children are only set to values, here and when the sequence completes. Their
                // OnComplete is never called, unlike DOTween, which fires the OnComplete of nested
                // tweens as the sequence passes them.
                if (time >= start && tween.active)
                    tween.GotoTime(time - start);
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0;
            return new Tweener(duration, () => start = getter(), t => setter(start + (endValue - start) * t));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 start = default;
            return new Tweener(duration, () => start = getter(),
                t => setter(new Vector2(start.x + (endValue.x - start.x) * t, start.y + (endValue.y - start.y) * t)));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return new Tweener(duration, () => start = getter(),
                t => setter(new Vector3(start.x + (endValue.x - start.x) * t, start.y + (endValue.y - start.y) * t,
                    start.z + (endValue.z - start.z) * t)));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            Color start = default;
            return new Tweener(duration, () => start = getter(),
                t => setter(new Color(start.r + (endValue.r - start.r) * t, start.g + (endValue.g - start.g) * t,
                    start.b + (endValue.b - start.b) * t, start.a + (endValue.a - start.a) * t)));
        }

        /// <summary>Tweens only the alpha of a colour, leaving its other channels as they are.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            float start = 0;
            return new Tweener(duration, () => start = getter().a, t =>
            {
                Color color = getter();
                color.a = start + (endValue - start) * t;
                setter(color);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Number of loops (-1 for endless) and how each repeats.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetLink<T>(this T t, GameObject gameObject, LinkBehaviour behaviour = LinkBehaviour.KillOnDestroy) where T : Tween
        {
            t.linkTarget = gameObject;
            t.linkBehaviour = behaviour;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        /// <summary>Replaces the completion callback.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddAtEnd(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval, false);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval, true);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete true it first jumps to its end values and calls OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);

        public static T Play<T>(this T t) where T : Tween
        {
            t.SetPlaying(true);
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.SetPlaying(false);
            return t;
        }
    }

    /// <summary>The shortcuts on Unity components.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 position = target.localPosition;
                position.y = snapping ? Mathf.Round(y) : y;
                target.localPosition = position;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.x, x =>
            {
                Vector3 scale = target.localScale;
                scale.x = x;
                target.localScale = scale;
            }, endValue, duration).SetTarget(target);
        }

        /// <summary>Kills the tweens started by the shortcuts on this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => TweenManager.KillTarget(target, complete);
    }

    /// <summary>The uGUI shortcuts (DOTween's UI module).</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }
    }

    internal static class EaseFunctions
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
                default: return -t * (t - 2f);
            }
        }
    }
}
