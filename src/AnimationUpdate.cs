/*
 * Graph node that plays an AnimationClip on a target's Animation component, forward or reversed,
 * and completes once playback stops. Process activates the target and starts a coroutine that sets
 * the clip's speed and start time, plays it, and polls isPlaying each frame before setting
 * IsCompleted and clearing onlyOnce. FastProcess instead sends each clip event's function name to
 * the target and poses the target on the frame playback would end on. Reinit stops the target's
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class AnimationUpdate : Node
    {
        [HideInInspector]
        public GameObject target;

        [HideInInspector]
        public AnimationClip aniClip = default;

        [HideInInspector]
        public bool reverseAnimation = default;

        protected override void DrawProperties()
        {
        }

        public override void Reinit()
        {
            base.Reinit();

            if (target != null)
            {
                Animation anim = target.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.Stop();
                }
            }
        }

        public override void Process()
        {
            if (IsCompleted)
            {
                return;
            }

            if (onlyOnce)
            {
                return;
            }
            onlyOnce = true;

            // Without a target there is nothing to play, so the node completes immediately.
            if (target == null)
            {
                Debug.Log("AnimationUpdate> target not assigned.");
                IsCompleted = true;
                onlyOnce = false;
                return;
            }

            target.SetActive(true);
            StopAllCoroutines();

            StartCoroutine(ProcessInternal());
        }

        public override void FastProcess()
        {
            StopAllCoroutines();
            if (target == null) return;

            Animation anim = target.GetComponent<Animation>();
            if (anim != null && aniClip.events.Length != 0)
            {
                var receiver = target.GetComponent<AnimationClipEvent>();
                if (receiver != null)
                {
                    for (int ii = 0; ii < aniClip.events.Length; ii++)
                    {
                        // Static flag shared by every AnimationClipEvent, set so the receiver sees
                        // this node's direction.
                        AnimationClipEvent.reverseAnimation = reverseAnimation;

                        AnimationEvent ev = aniClip.events[ii];
                        // SendMessage with only a name calls that method on the target's
                        // components with no argument, so event parameters stored in the clip are
                        // not passed.
                        receiver.SendMessage(ev.functionName);
                    }
                }
            }
            if (anim == null) return;

            // Poses the end state: frame 0 for a reversed run, the clip's length for a forward
            // one, with speed set opposite to that run's direction.
            if (reverseAnimation)
            {
                anim[aniClip.name].speed = 1f;
                anim[aniClip.name].time = 0f;
                aniClip.SampleAnimation(target, 0f);
            }
            else
            {
                anim[aniClip.name].speed = -1f;
                anim[aniClip.name].time = anim[aniClip.name].length;
                aniClip.SampleAnimation(target, aniClip.length);
            }
        }

        IEnumerator ProcessInternal()
        {
            Animation anim = target.GetComponent<Animation>();

            if (anim != null)
            {
                /// reverse animation routine...
                if (aniClip.events.Length != 0)
                {
                    var receiver = target.GetComponent<AnimationClipEvent>();
                    if (receiver != null)
                    {
                        for (int ii = 0; ii < aniClip.events.Length; ii++)
                        {
                            // Only sets the shared direction flag; repeating it per event gives
                            // the same result.
                            AnimationClipEvent.reverseAnimation = reverseAnimation;
                        }
                    }
                }

                anim.Stop();

                if (reverseAnimation)
                {
                    // Reversed playback starts at the clip's end with speed -1, so it runs back to
                    // time 0.
                    anim[aniClip.name].speed = -1f;
                    anim[aniClip.name].time = anim[aniClip.name].length;
                }
                else
                {
                    anim[aniClip.name].speed = 1f;
                    anim[aniClip.name].time = 0f;
                }
                anim.Play(aniClip.name);
            }

            // With no Animation component this loop is skipped and the coroutine completes the
            // node without yielding.
            while (anim != null)
            {
                if (!anim.isPlaying)
                {
                    break;
                }
                yield return null;
            }
            IsCompleted = true;
            onlyOnce = false;
        }
    }
}
