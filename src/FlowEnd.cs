/*
 * Flow node that, on its first Process call, raises the static onUpdateSliderCompleted when it has
 * subscribers, then completes so later calls do nothing. DataHolder.Load makes it a chain child,
 * never a sibling.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace telnotia
{
    public class FlowEnd : Node
    {
        public static Action onUpdateSliderCompleted;

        protected override void DrawProperties()
        {
        }

        public override void Reinit()
        {
            base.Reinit();
        }

        public override void Process()
        {
            if (IsCompleted) return;

            if (onUpdateSliderCompleted != null)
            {
                onUpdateSliderCompleted();
            }

            IsCompleted = true;
        }
    }
}
