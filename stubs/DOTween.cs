// Stand-in for DOTween (DG.Tweening): only the calls that the game makes. Init puts a runner in
// the scene, and each frame it types a string tween's end value out from empty.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour
    {
        ErrorsOnly,
    }

    public enum Ease
    {
        Linear,
    }

    public class Tweener
    {
        internal Action<string> setter;
        internal string endValue;
        internal float duration, elapsed;
        internal Action onComplete;
        internal object id;

        /// <summary>
        /// The ease is ignored here, so typed text grows linearly with elapsed time; DOTween itself
        /// shapes a tween's progress by the chosen ease.
        /// </summary>
        public Tweener SetEase(Ease ease)
        {
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        public Tweener SetId(object id)
        {
            this.id = id;
            return this;
        }

        internal void Complete()
        {
            DOTween.runner.tweens.Remove(this);
            setter(endValue);
            onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        internal static Runner runner;

        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
            runner = new GameObject("[DOTween]").AddComponent<Runner>();
        }

        public static Tweener To(Func<string> getter, Action<string> setter, string endValue, float duration)
        {
            Tweener t = new Tweener { setter = setter, endValue = endValue, duration = duration };
            runner.tweens.Add(t);
            return t;
        }

        //IDのトゥイーンをすぐ終わらせる
        public static void Complete(object id)
        {
            runner.tweens.FindAll(t => Equals(t.id, id)).ForEach(t => t.Complete());
        }
    }

    class Runner : MonoBehaviour
    {
        internal readonly List<Tweener> tweens = new List<Tweener>();

        void Update()
        {
            foreach (Tweener t in tweens.ToArray())
            {
                t.elapsed += Time.deltaTime;
                if (t.elapsed >= t.duration)
                    t.Complete();
                else
                    t.setter(t.endValue.Substring(0, (int)(t.endValue.Length * t.elapsed / t.duration)));
            }
        }
    }
}
