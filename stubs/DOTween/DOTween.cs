// Stand-in for DOTween (DG.Tweening): tweens that a hidden runner object, made with the first tween,
// advances every frame by Time.deltaTime, linearly from the start value to the end value.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public static class DOTween {
        private static TweenRunner s_runner;

        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration) {
            Tweener tween = new Tweener(getter, setter, endValue, duration);
            if (s_runner == null) s_runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            s_runner.tweens.Add(tween);
            return tween;
        }
    }

    public class Tweener {
        private readonly Func<Color> m_getter;
        private readonly Action<Color> m_setter;
        private readonly float m_endAlpha;
        private float m_duration;
        private float m_elapsed;
        private Color m_start;
        private bool m_started;
        private bool m_playing = true;
        private bool m_autoKill = true;
        private bool m_killed;
        private Action m_onUpdate;

        internal Tweener(Func<Color> getter, Action<Color> setter, float endAlpha, float duration) {
            m_getter = getter;
            m_setter = setter;
            m_endAlpha = endAlpha;
            m_duration = duration;
        }

        public Tweener OnUpdate(Action action) { m_onUpdate = action; return this; }
        public Tweener SetAutoKill(bool autoKill) { m_autoKill = autoKill; return this; }
        public void Pause() { m_playing = false; }
        /// <summary>
        /// The complete argument is ignored. DOTween's Kill(true) first sets the end value, but
        /// here alpha stays where it was and the runner drops the tween on its next Update.
        /// </summary>
        public void Kill(bool complete = false) { m_killed = true; }

        public Tweener ChangeStartValue(object newStartValue, float newDuration = -1) {
            m_start = (Color)newStartValue;
            m_started = true;
            if (newDuration > 0) m_duration = newDuration;
            return this;
        }

        public void Restart(bool includeDelay = true) {
            m_elapsed = 0;
            m_playing = true;
            Apply();
        }

        // Advances by dt and returns true when the tween is done and to be dropped.
        internal bool Advance(float dt) {
            if (m_killed) return true;
            if (!m_playing) return false;
            m_elapsed = Mathf.Min(m_elapsed + dt, m_duration);
            Apply();
            if (m_onUpdate != null) m_onUpdate();
            if (m_elapsed < m_duration) return false;
            m_playing = false;
            return m_autoKill;
        }

        private void Apply() {
            if (!m_started) { m_start = m_getter(); m_started = true; }
            Color c = m_start;
            // The fade is linear here. DOTween's default ease is OutQuad, which at half the
            // duration is already 75% of the way.
            c.a = Mathf.Lerp(m_start.a, m_endAlpha, m_elapsed / m_duration);
            m_setter(c);
        }
    }

    internal class TweenRunner : MonoBehaviour {
        public readonly List<Tweener> tweens = new List<Tweener>();

        void Update() { tweens.RemoveAll(t => t.Advance(Time.deltaTime)); }
    }
}
