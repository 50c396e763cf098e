/*
 * Starts a unit by posing unitObject on the first or last frame of aniClip, chosen by
 * reverseAnimation, then notifying the static slider and name callbacks with this node's uid and
 * unitName. Reinit resets the pose. Process poses, notifies and completes. FastProcess also sets
 * the object's active state before posing and notifying. The pose is set both on the Animation
 * state (speed and time) and through SampleAnimation, so the object shows the frame at once and a
 * later play runs in the chosen direction. SetAnimationFrame jumps to either end on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace telnotia
{
        public class UnitStart : Node
        {
                /// <summary>
                /// These static callbacks are shared by all UnitStart nodes. Process and
                /// FastProcess raise them after posing, and null means no listener.
                /// </summary>
                public static Action<string> onUpdateUnitName;
                public static Action<int> onUpdateSlider;

                [HideInInspector] public GameObject unitObject;

                /// <summary>
                /// The array starts empty, so GetDetailSprites returns an empty list when no
                /// sprites were set.
                /// </summary>
                [HideInInspector] public Sprite[] detailSprites = new Sprite[0];
                [HideInInspector] public string unitName;
                [HideInInspector] public AnimationClip aniClip;
                [HideInInspector] public int order;
                [HideInInspector] public bool reverseAnimation;
                [HideInInspector] public bool showDetailArray;
                [HideInInspector] public int arrayDetailSize;
                [HideInInspector] public Vector2 detailScrollPos;


                public override void Initialize(int id, Vector2 position, object nodeType, ConnectionInternal.ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
                {
                }

                protected override void DrawProperties()
                {
                }

                public override void Reinit()
                {
                        base.Reinit();

                        // Posing needs both the clip and the object, plus an Animation component
                        // on unitObject that has a state named after the clip.
                        if (aniClip != null && unitObject != null)
                        {
                                Animation anim = unitObject.GetComponent<Animation>();

                                // Reverse pose: speed -1 with time set to the clip length, so a
                                // 2-second clip starts at 2.0 and plays back to 0. Sampling at the
                                // length shows the last frame now.
                                if (reverseAnimation)
                                {
                                        anim[aniClip.name].speed = -1.0f;
                                        anim[aniClip.name].time = aniClip.length;

                                        aniClip.SampleAnimation(unitObject, aniClip.length);
                                }
                                else
                                {
                                        // Forward pose: speed 1 from time 0, with the first frame
                                        // sampled.
                                        anim[aniClip.name].speed = 1.0f;
                                        anim[aniClip.name].time = 0.0f;

                                        aniClip.SampleAnimation(unitObject, 0.0f);
                                }
                        }


                }

                public override void Process()
                {
                        if (IsCompleted) return;

                        // With no object the step completes without posing or raising either
                        // callback.
                        if (unitObject == null)
                        {
                                IsCompleted = true;
                                return;
                        }

                        if (aniClip != null)
                        {
                                Animation anim = unitObject.GetComponent<Animation>();

                                if (reverseAnimation)
                                {
                                        anim[aniClip.name].speed = -1.0f;
                                        anim[aniClip.name].time = aniClip.length;

                                        aniClip.SampleAnimation(unitObject, aniClip.length);

                                }
                                else
                                {
                                        anim[aniClip.name].speed = 1.0f;
                                        anim[aniClip.name].time = 0.0f;

                                        aniClip.SampleAnimation(unitObject, 0.0f);
                                }
                        }

                        // This sends the base node's uid to the slider listener before the name
                        // update.
                        if (onUpdateSlider != null)
                                onUpdateSlider(uid);

                        if (onUpdateUnitName != null)
                                onUpdateUnitName(unitName);

                        IsCompleted = true;
                }

                public override void FastProcess()
                {
                        if (unitObject == null) return;
                        // The object is active when playing forward and hidden when
                        // reverseAnimation is set. Process does not change the active state.
                        unitObject.SetActive(!reverseAnimation);

                        if (aniClip != null)
                        {
                                Animation anim = unitObject.GetComponent<Animation>();

                                if (reverseAnimation)
                                {
                                        anim[aniClip.name].speed = -1.0f;
                                        anim[aniClip.name].time = aniClip.length;

                                        aniClip.SampleAnimation(unitObject, aniClip.length);

                                }
                                else
                                {
                                        anim[aniClip.name].speed = 1.0f;
                                        anim[aniClip.name].time = 0.0f;

                                        aniClip.SampleAnimation(unitObject, 0.0f);
                                }
                        }

                        // These raise the same callbacks as Process but leave IsCompleted
                        // unchanged.
                        if (onUpdateSlider != null)
                                onUpdateSlider(uid);

                        if (onUpdateUnitName != null)
                                onUpdateUnitName(unitName);
                }

                public List<Sprite> GetDetailSprites()
                {
                        // ToList builds a new list, so changes made by callers do not alter
                        // detailSprites.
                        return detailSprites.ToList<Sprite>();
                }

                public void ShowObject(bool show)
                {
                        if (unitObject == null) return;

                        unitObject.SetActive(show);
                }

                public void SetAnimationFrame(bool fitLastFrame)
                {
                        // Unlike Process and Reinit, this method returns quietly when the
                        // Animation component is missing.
                        if (unitObject == null || aniClip == null) return;

                        var anim = unitObject.GetComponent<Animation>();

                        if (anim == null) return;

                        // fitLastFrame poses the end that a play reaches. A reversed unit finishes
                        // at time 0, so it is posed forward at 0. A forward unit finishes at the
                        // clip length, so it is posed there with speed -1.
                        if (reverseAnimation)
                        {
                                if (fitLastFrame)
                                {
                                        anim[aniClip.name].speed = 1.0f;
                                        anim[aniClip.name].time = 0.0f;

                                        aniClip.SampleAnimation(unitObject, 0.0f);
                                }
                                else
                                {
                                        anim[aniClip.name].speed = -1.0f;
                                        anim[aniClip.name].time = aniClip.length;

                                        aniClip.SampleAnimation(unitObject, aniClip.length);
                                }
                        }
                        else
                        {
                                if (fitLastFrame)
                                {
                                        anim[aniClip.name].speed = -1.0f;
                                        anim[aniClip.name].time = aniClip.length;

                                        aniClip.SampleAnimation(unitObject, aniClip.length);
                                }
                                else
                                {
                                        anim[aniClip.name].speed = 1.0f;
                                        anim[aniClip.name].time = 0.0f;

                                        aniClip.SampleAnimation(unitObject, 0.0f);
                                }
                        }
                }
        }
}
