// Stand-in for DOTween: float tweens advanced each frame, linear.
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public delegate float DOGetter<T>();
    public delegate void DOSetter<T>(T value);
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, OutQuad, InOutQuad }

    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        internal float delay, duration, elapsed, start, end;
        internal DOSetter<float> setter;
        internal DOGetter<float> getter;
        internal TweenCallback onUpdate;
        internal bool started, killed;

        public void Kill() => killed = true;

        internal static void AdvanceAll(float dt)
        {
            foreach (var t in running.ToList()) t.Advance(dt);
            running.RemoveAll(t => t.killed);
        }

        void Advance(float dt)
        {
            if (killed) return;
            if (delay > 0) { delay -= dt; return; }
            if (!started) { started = true; start = getter(); }
            elapsed += dt;
            float k = duration <= 0 ? 1 : System.Math.Min(1, elapsed / duration);
            setter(start + (end - start) * k);
            onUpdate?.Invoke();
            if (k >= 1) killed = true;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = new Tweener { getter = getter, setter = setter, end = endValue, duration = duration };
            Tween.running.Add(t);
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
    }
}
