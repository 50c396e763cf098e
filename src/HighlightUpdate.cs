/*
 * Runs a timed highlight step. Process activates the target, attaches a Highlighter component that
 * flashes in color, and schedules Hide to run after delay milliseconds. Hide, FastProcess or
 * Reinit then stop the flash and destroy the component. IsCompleted marks the step done, and
 * onlyOnce blocks a second start while the flash is pending, so repeated Process calls start it
 * only once. A missing target completes the step at once.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using HighlightingSystem;
namespace telnotia
{
        public class HighlightUpdate : Node
        {
                #region "Declaration"

                [HideInInspector] public GameObject target;
                [HideInInspector] public Color color;
                [HideInInspector] public float delay;

                #endregion

                /// <summary>
                /// This is the component added to target in Process. It is kept so that Hide and
                /// Reinit can stop its flashing and destroy it.
                /// </summary>
                private Highlighter highlighter;

                #region "Protected Methods"

                public override void Initialize(int id, Vector2 position, object nodeType, ConnectionInternal.ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
                {
                }

                protected override void DrawProperties()
                {
                }

                public override void Reinit()
                {
                        base.Reinit();

                        // Reinit removes a flash left running, so a restarted step does not leave
                        // an old Highlighter on the target.
                        if (highlighter != null)
                        {
                                highlighter.FlashingOff();
                                UnityEngine.Object.DestroyImmediate(highlighter);
                        }
                }

                public override void Process()
                {
                        if (IsCompleted) return;

                        if (onlyOnce) return;

                        onlyOnce = true;

                        if (target != null) target.SetActive(true);

                        if (target != null)
                        {
                                // delay에 따라서 hi활성화 후 그 delay 초에 따라서 비활성화까지 시킨다. 

                                highlighter = target.AddComponent<Highlighter>();
                                // Both flashing colors are the same color, so the target pulses in
                                // that one color.
                                highlighter.FlashingOn(color, color, 1.0f);

                                // This clears any pending Hide before scheduling a new one. delay
                                // is in milliseconds, so 2000 gives a 2-second flash.
                                CancelInvoke();
                                Invoke("Hide", delay / 1000.0f);
                        }
                        else
                        {
                                IsCompleted = true;
                                onlyOnce = false;

                                UnityEngine.Debug.LogErrorFormat("HighlightUpdate.Process> interval = {0}", delay);
                        }
                }

                public override void FastProcess()
                {
                        // This cancels the pending Hide and runs it now, so skipping ends the
                        // flash and completes the step immediately.
                        CancelInvoke();
                        Hide();
                }

                #endregion

                private void Hide()
                {
                        if (highlighter != null)
                        {
                                highlighter.FlashingOff();
                                UnityEngine.Object.DestroyImmediate(highlighter);
                        }

                        // Completion clears onlyOnce, which leaves IsCompleted as the only guard
                        // against further Process calls.
                        IsCompleted = true;
                        onlyOnce = false;
                }
        }
}
