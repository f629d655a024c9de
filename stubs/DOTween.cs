// Small working replacement for DOTween (DG.Tweening): tweens of a Transform's position, rotation
// and scale with loops, eases, delays and callbacks, advanced by the Unity stand-in's frames in
// scaled time. Only the members that the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();

    public enum LoopType { Yoyo }

    public enum Ease { OutQuad, InOutQuad, OutBack, OutElastic, InBack }

    public enum RotateMode { Fast, FastBeyond360 }

    public class Tweener {
        internal readonly object target;
        internal bool killed;
        private readonly System.Func<Vector3> getter;
        private readonly System.Action<Vector3> setter;
        private readonly System.Func<Vector3, Vector3> endFromStart;
        private readonly float duration;
        private float delay, elapsed;
        private int loops = 1, step;
        private bool yoyo, started;
        private Ease ease = Ease.OutQuad;
        private Vector3 from, to;
        private TweenCallback onStart, onStepComplete, onComplete;

        internal Tweener(object target, System.Func<Vector3> getter, System.Action<Vector3> setter, System.Func<Vector3, Vector3> endFromStart, float duration) {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endFromStart = endFromStart;
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        /// <summary>
        /// -1 loops forever.
        /// </summary>
        public Tweener SetLoops(int loops, LoopType loopType) {
            this.loops = loops;
            yoyo = loopType == LoopType.Yoyo;
            return this;
        }

        public Tweener SetEase(Ease ease) {
            this.ease = ease;
            return this;
        }

        public Tweener SetDelay(float delay) {
            this.delay = delay;
            return this;
        }

        public Tweener OnStart(TweenCallback action) {
            onStart = action;
            return this;
        }

        public Tweener OnStepComplete(TweenCallback action) {
            onStepComplete = action;
            return this;
        }

        public Tweener OnComplete(TweenCallback action) {
            onComplete = action;
            return this;
        }

        /// <summary>
        /// The start value is taken after the delay. A step that ends sets its exact end value before
        /// OnStepComplete, and the time left over goes into the next step; Yoyo steps go back and forth.
        /// </summary>
        internal void Advance(float seconds) {
            if (!started) {
                delay -= seconds;
                if (delay > 0) {
                    return;
                }
                seconds = -delay;
                started = true;
                from = getter();
                to = endFromStart(from);
                if (onStart != null) {
                    onStart();
                }
            }
            elapsed += seconds;
            while (elapsed >= duration && !killed) {
                elapsed -= duration;
                setter(yoyo && step % 2 == 1 ? from : to);
                step++;
                if (onStepComplete != null) {
                    onStepComplete();
                }
                if (loops >= 0 && step >= loops && !killed) {
                    killed = true;
                    if (onComplete != null) {
                        onComplete();
                    }
                }
            }
            if (!killed) {
                float t = elapsed / duration;
                float eased = yoyo && step % 2 == 1 ? Evaluate(1 - t) : Evaluate(t);
                setter(from + (to - from) * eased);
            }
        }

        private float Evaluate(float t) {
            const float s = 1.70158f;
            switch (ease) {
                case Ease.InOutQuad:
                    return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBack:
                    return t * t * ((s + 1) * t - s);
                case Ease.OutElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : (float)(System.Math.Pow(2, -10 * t) * System.Math.Sin((t - 0.075) * 2 * System.Math.PI / 0.3) + 1);
                default:
                    return -t * (t - 2);
            }
        }
    }

    public static class DOTween {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        /// <summary>
        /// Stops the target's tweens where they are, with no callback.
        /// </summary>
        public static int Kill(object target) {
            // Unlike DOTween's Kill(targetOrId, complete), this takes no complete argument, so a
            // killed tween never jumps to its end value. The target is matched only by reference,
            // while DOTween also matches a tween's id.
            int count = 0;
            foreach (Tweener tween in tweens) {
                if (tween.target == target && !tween.killed) {
                    tween.killed = true;
                    count++;
                }
            }
            return count;
        }

        internal static void Step(float seconds) {
            foreach (Tweener tween in tweens.ToArray()) {
                if (!tween.killed) {
                    tween.Advance(seconds);
                }
            }
            tweens.RemoveAll(tween => tween.killed);
        }

        internal static void Clear() {
            tweens.Clear();
        }
    }

    public static class ShortcutExtensions {
        /// <summary>
        /// Fast takes the shortest way to each angle; FastBeyond360 goes to the angles as given.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            return new Tweener(transform, () => transform.localRotation.eulerAngles, v => transform.localRotation = Quaternion.Euler(v), start => {
                if (mode == RotateMode.FastBeyond360) {
                    return endValue;
                }
                return start + new Vector3(DeltaAngle(start.x, endValue.x), DeltaAngle(start.y, endValue.y), DeltaAngle(start.z, endValue.z));
            }, duration);
        }

        public static Tweener DOLocalMoveX(this Transform transform, float endValue, float duration) {
            return new Tweener(transform, () => transform.localPosition, v => transform.localPosition = new Vector3(v.x, transform.localPosition.y, transform.localPosition.z), start => new Vector3(endValue, start.y, start.z), duration);
        }

        public static Tweener DOMoveZ(this Transform transform, float endValue, float duration) {
            return new Tweener(transform, () => transform.position, v => transform.position = new Vector3(transform.position.x, transform.position.y, v.z), start => new Vector3(start.x, start.y, endValue), duration);
        }

        public static Tweener DOScale(this Transform transform, float endValue, float duration) {
            return DOScale(transform, Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration) {
            return new Tweener(transform, () => transform.localScale, v => transform.localScale = v, start => endValue, duration);
        }

        private static float DeltaAngle(float from, float to) {
            return ((to - from) % 360 + 540) % 360 - 180;
        }
    }
}
