/*
 * Same delayed activation as ShowObject, except that target and delay are visible in the Inspector
 * and each start of Process is logged. This class does not override FastProcess or Reinit, so
 * those calls fall through to the base node.
 */
using UnityEngine;

namespace telnotia
{
        public class ShowObjectAsync : Node
        {
                #region "Declaration"

                public GameObject target;
                public float delay;

                #endregion

                #region "Protected Methods"

                public override void Initialize(int id, Vector2 position, object nodeType, ConnectionInternal.ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
                {
                }

                protected override void DrawProperties()
                {
                }

                public override void Process()
                {
                        if (IsCompleted) return;

                        if (onlyOnce) return;

                        onlyOnce = true;

                        // This is logged once per run, because the onlyOnce check above returns
                        // early on later calls until Show clears it.
                        Debug.Log("ShowObjectAsync> Process");

                        if (target == null) 
                        {
                                Debug.Log("ShowObjectAsync> target not assigned.");
                                IsCompleted = true;
                                onlyOnce = false;
                                return;
                        }

                        CancelInvoke();
                        // delay is in milliseconds, so 250 schedules Show after 0.25 seconds.
                        // CancelInvoke first drops any earlier pending Show.
                        Invoke("Show", delay/1000.0f);
                }

                #endregion

                private void Show()
                {
                        if (target != null) target.SetActive(true);

                        IsCompleted = true;
                        onlyOnce = false;
                }
        }
}
