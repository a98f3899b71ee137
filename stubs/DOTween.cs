// Stand-in for DOTween (DG.Tweening), a Unity library that no registry serves: only the members
// that the game's code calls. Sequences play on the stand-in engine's frame loop and really move
// their targets over their duration.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// トゥイーン: takes its start values when it first plays, then sets its target for each time.
    /// </summary>
    public class Tween
    {
        internal float duration;
        internal bool relative;
        private readonly Func<Tween, Action<float>> begin;
        private Action<float> apply;

        internal Tween(float duration, Func<Tween, Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }

        internal virtual void Goto(float time)
        {
            apply ??= begin(this);
            apply(duration > 0 ? Math.Min(time / duration, 1) : 1);
        }
    }

    /// <summary>
    /// シーケンス: plays from the frame after it is made until its last tween has ended.
    /// </summary>
    public class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> tweens = new List<(float at, Tween tween)>();
        private float lastAt;
        private float elapsed;
        private bool complete;

        internal Sequence() : base(0, null)
        {
            PlayerLoop.tweens += Update;
        }

        public Sequence Append(Tween tween)
        {
            lastAt = duration;
            return Join(tween);
        }

        public Sequence Join(Tween tween)
        {
            tweens.Add((lastAt, tween));
            duration = Math.Max(duration, lastAt + tween.duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public IEnumerator WaitForCompletion()
        {
            while (!complete)
            {
                yield return null;
            }
        }

        internal override void Goto(float time)
        {
            foreach (var (at, tween) in tweens)
            {
                if (time >= at)
                {
                    tween.Goto(time - at);
                }
            }
        }

        private void Update(float deltaTime)
        {
            elapsed += deltaTime;
            Goto(elapsed);
            if (elapsed >= duration)
            {
                complete = true;
                PlayerLoop.tweens -= Update;
            }
        }
    }

    /// <summary>
    /// DOTween
    /// </summary>
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    /// <summary>
    /// トゥイーンを作る拡張メソッド
    /// </summary>
    public static class ShortcutExtensions
    {
        public static T SetRelative<T>(this T tween, bool isRelative) where T : Tween
        {
            tween.relative = isRelative;
            return tween;
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            return new Tween(duration, tween =>
            {
                var start = target.color.a;
                return t => target.color.a = start + (endValue - start) * t;
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(duration, tween =>
            {
                var start = target.localScale;
                var end = tween.relative ? start + endValue : endValue;
                return t => target.localScale = start + (end - start) * t;
            });
        }

        public static Tween DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return new Tween(duration, tween =>
            {
                var start = target.localPosition;
                return t => target.localPosition = start + (endValue - start) * t + new Vector3(0, jumpPower * Math.Abs(Wave(t, numJumps / 2f)), 0);
            });
        }

        /// <summary>
        /// Circles the target around its start, fading out when asked, and ends where it started.
        /// </summary>
        public static Tween DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return new Tween(duration, tween =>
            {
                var start = target.localPosition;
                return t =>
                {
                    var amplitude = strength * (fadeOut ? 1 - t : 1);
                    target.localPosition = start + new Vector3(Wave(t, vibrato), Wave(t + 0.25f / vibrato, vibrato), 0) * amplitude;
                };
            });
        }

        /// <summary>
        /// Swings the scale by the punch, weaker each time, and ends where it started.
        /// </summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tween(duration, tween =>
            {
                var start = target.localScale;
                return t => target.localScale = start + punch * (Wave(t, vibrato / 2f) * (1 - t));
            });
        }

        /// <summary>
        /// A sine of that many turns over the tween, zero at its end.
        /// </summary>
        private static float Wave(float t, float turns)
        {
            return t < 1 ? (float)Math.Sin(2 * Math.PI * turns * t) : 0;
        }
    }
}
