// Stand-in for the DOTween tween library: tweens and delayed calls advance with the engine's frames
// (scaled time, or unscaled where asked). Easing stays linear.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InBack,
        OutBack,
        InCirc,
        OutCirc,
        OutBounce,
        OutElastic
    }

    public class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal bool unscaled;
        internal System.Action start;
        internal System.Action<float> apply;
        internal TweenCallback on_complete;
        internal bool started;
        internal bool killed;

        public void Kill(bool complete = false)
        {
            if (killed)
                return;
            killed = true;
            if (complete)
            {
                apply?.Invoke(1);
                on_complete?.Invoke();
            }
        }

        // Advances by dt; true once the tween is over.
        internal bool Advance(float dt)
        {
            if (killed || (target is Object o && o == null))
                return true;
            elapsed += dt;
            if (elapsed < delay)
                return false;
            if (!started)
            {
                started = true;
                start?.Invoke();
            }
            float t = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / duration);
            apply?.Invoke(t);
            if (t < 1)
                return false;
            killed = true;
            on_complete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.on_complete = action;
            return t;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tween t = new Tween { duration = delay, unscaled = ignoreTimeScale, on_complete = callback };
            TweenRunner.Add(t);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(object target, float duration, System.Func<System.Action<float>> make)
        {
            Tweener t = new Tweener { target = target, duration = duration };
            // The start value is read when the tween starts, after its delay.
            t.start = () => t.apply = make();
            TweenRunner.Add(t);
            return t;
        }

        /// <summary>
        /// In this stub, snapping is ignored in DOMove, DOMoveX and DOAnchorPos; DOTween rounds the
        /// tweened values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform tr, Vector3 end, float duration, bool snapping = false)
        {
            return To(tr, duration, () =>
            {
                Vector3 from = tr.position;
                return k => tr.position = Vector3.Lerp(from, end, k);
            });
        }

        public static Tweener DOMoveX(this Transform tr, float end, float duration, bool snapping = false)
        {
            return To(tr, duration, () =>
            {
                float from = tr.position.x;
                return k => tr.position = new Vector3(Mathf.Lerp(from, end, k), tr.position.y, tr.position.z);
            });
        }

        public static Tweener DOScale(this Transform tr, float end, float duration)
        {
            return To(tr, duration, () =>
            {
                Vector3 from = tr.localScale;
                return k => tr.localScale = Vector3.Lerp(from, new Vector3(end, end, end), k);
            });
        }

        public static Tweener DOAnchorPos(this RectTransform tr, Vector2 end, float duration, bool snapping = false)
        {
            return To(tr, duration, () =>
            {
                Vector2 from = tr.anchoredPosition;
                return k => tr.anchoredPosition = from + (end - from) * k;
            });
        }

        public static Tweener DOFillAmount(this Image image, float end, float duration)
        {
            return To(image, duration, () =>
            {
                float from = image.fillAmount;
                return k => image.fillAmount = Mathf.Lerp(from, end, k);
            });
        }

        // Kills the target's tweens without completing them.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenRunner.Kill(target, complete);
        }
    }

    // Runs the tweens each frame, as the library's own hidden component does.
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            instance.tweens.Add(t);
        }

        internal static int Kill(object target, bool complete)
        {
            if (instance == null)
                return 0;
            List<Tween> hit = instance.tweens.FindAll(t => !t.killed && Equals(t.target, target));
            foreach (Tween t in hit)
                t.Kill(complete);
            return hit.Count;
        }

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
                if (t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
                    tweens.Remove(t);
        }
    }
}
