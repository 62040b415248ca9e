// Stand-in for DG.Tweening.Core.TweenerCore: a Tweener over a getter/setter pair of one value type.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue;
        public T2 endValue;
        public T2 changeValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        readonly TweenPlugin<T1, T2> plugin;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2> plugin)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.plugin = plugin;
        }

        internal override void Startup()
        {
            startValue = plugin.Capture(getter());
            if (plugin.Prepare != null)
                endValue = plugin.Prepare(startValue, endValue);
            changeValue = plugin.Subtract != null ? plugin.Subtract(endValue, startValue) : endValue;
        }

        internal override void ApplyEased(float eased, int incrementLoops)
        {
            T2 from = startValue;
            T2 to = endValue;
            if (incrementLoops > 0 && plugin.Add != null && plugin.Scale != null)
            {
                T2 offset = plugin.Scale(changeValue, incrementLoops);
                from = plugin.Add(from, offset);
                to = plugin.Add(to, offset);
            }
            try
            {
                setter(plugin.Evaluate(from, to, eased));
            }
            catch (Exception e)
            {
                // Like DOTween's safe mode: a setter that fails (its target is gone) ends the tween.
                Debug.LogException(e);
                DoKill(false);
            }
        }
    }
}
