// Stand-in for Demigiant's DOTween package: sequences of joined tweens and Graphic.DOFade, moving
// the alpha linearly on the stand-in clock (Time.time), advanced on each Host.Tick; DOKill.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal bool isComplete;

        internal Tween()
        {
            Host.Tick += Update;
        }

        /// <summary>
        /// Called once a frame until the tween completes.
        /// </summary>
        internal abstract void Update();

        internal void Complete()
        {
            isComplete = true;
            Host.Tick -= Update;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        // The fades not yet complete or killed, for DOKill.
        internal static readonly List<Tweener> running = new List<Tweener>();

        internal readonly Graphic target;
        readonly float startAlpha;
        readonly float endAlpha;
        readonly float startTime;
        readonly float duration;

        internal Tweener(Graphic target, float endAlpha, float duration)
        {
            this.target = target;
            startAlpha = target.color.a;
            this.endAlpha = endAlpha;
            startTime = Time.time;
            this.duration = duration;
            running.Add(this);
        }

        internal override void Update()
        {
            float progress = duration <= 0 ? 1 : (Time.time - startTime) / duration;
            Color color = target.color;
            color.a = progress >= 1 ? endAlpha : startAlpha + (endAlpha - startAlpha) * progress;
            target.color = color;
            if (progress >= 1)
            {
                running.Remove(this);
                Complete();
            }
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();

        internal Sequence()
        {
        }

        public Sequence Join(Tween tween)
        {
            tweens.Add(tween);
            return this;
        }

        /// <summary>
        /// Completes once every joined tween did (an empty sequence on its first frame).
        /// </summary>
        internal override void Update()
        {
            if (tweens.TrueForAll(tween => tween.isComplete))
                Complete();
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, endValue, duration);
        }

        /// <summary>
        /// Stops the target's fades where they are, without their onComplete.
        /// </summary>
        public static int DOKill(this Component target)
        {
            List<Tweener> killed = Tweener.running.FindAll(tween => tween.target == target);
            foreach (Tweener tween in killed)
            {
                Tweener.running.Remove(tween);
                Host.Tick -= tween.Update;
            }
            return killed.Count;
        }
    }
}
