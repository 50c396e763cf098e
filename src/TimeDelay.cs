/*
 * Wait step. Process schedules ProcessInternal to run after delay milliseconds (the default of
 * 1000 is one second), and the node reports IsCompleted only then. onlyOnce keeps repeated Process
 * calls from restarting the timer.
 */
using UnityEngine;

namespace telnotia
{
        public class TimeDelay : Node
        {
                [HideInInspector]
                public float delay = 1000.0f;

                #region "Protected Methods"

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

                        if (onlyOnce) return;

                        onlyOnce = true;


                        CancelInvoke();

                        Invoke("ProcessInternal", delay/1000.0f);
                }

                void ProcessInternal()
                {
                        IsCompleted = true;
                        onlyOnce = false;
                }

                /// <summary>
                /// Skipping does nothing here, so it neither cancels the timer nor completes the
                /// step.
                /// </summary>
                public override void FastProcess()
                {
                }

                #endregion
        }

}
