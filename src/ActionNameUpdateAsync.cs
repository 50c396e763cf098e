/*
 * Graph node that schedules delayed action-name updates. Each index of actionNames pairs with the
 * same index of timelines and delays, and each usable entry gets a coroutine that waits its delay
 * and then sends the name through a static callback. The entry with the largest delay also
 * completes the node, so completion comes with the latest update. FastProcess stops pending
 * coroutines without completing the node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class ActionNameUpdateAsync : Node
    {
        // 제스처 이름 업데이트 기능 전달 void Action(string actionName) 전달
        public static Action<string> onActionNameUpdateAsync = null;

        [HideInInspector]
        public string[] timelines = new string[0];

        [HideInInspector]
        public string[] actionNames = new string[0];

        [HideInInspector]
        public float[] delays = new float[0];

        [HideInInspector]
        public AnimationClip aniClip = default;
        [HideInInspector]
        public bool useReverse = default;

        [HideInInspector]
        public bool showArray = default;
        [HideInInspector]
        public int arraySize = default;
        [HideInInspector]
        public Vector2 scrollPos = default;

        /// <summary>
        /// Handles of the coroutines started by the last Process call, reset together with
        /// StopAllCoroutines.
        /// </summary>
        List<Coroutine> coroutines = new List<Coroutine>();

        public override void Initialize(
            int id, 
            Vector2 position, 
            object nodeType, 
            ConnectionInternal.ConnectionType connectionType, 
            Vector2 bound, 
            int labelWidth, 
            Color color)
        {
        }

        protected override void DrawProperties()
        {
        }        

        public override void Reinit()
        {
            base.Reinit();
        }

        public override void Process()
        {
            if (IsCompleted)
            {
                return;
            }

            // Keeps repeated Process calls from restarting the timers while the coroutines are
            // still waiting.
            if (onlyOnce)
            {
                return;
            }
            onlyOnce = true;

            // With no names there is nothing to schedule, so the node completes at once and clears
            // onlyOnce.
            if (actionNames.Length == 0)
            {
                IsCompleted = true;
                onlyOnce = false;
                return;
            }

            StopAllCoroutines();
            coroutines.Clear();

            int max = GetMaximumDelayOrder();

            for (int ii = 0; ii < actionNames.Length; ii++)
            {
                // timelines and delays must be at least as long as actionNames, since both are
                // indexed with ii. An entry with an empty name or timeline is skipped unless it
                // holds the largest delay; then it still runs with a null name, only to complete
                // the node. Example: delays {1, 3, 2} with an empty name at index 1 still complete
                // the node after 3 seconds.
                bool valid = actionNames[ii].Length != 0 && timelines[ii].Length != 0;
                if (valid || ii == max)
                {
                    var coroutine = StartCoroutine(UpdateActionName(delays[ii], valid ? actionNames[ii] : null, ii == max));
                    coroutines.Add(coroutine);
                }
            }            
        }

        IEnumerator UpdateActionName(
            float delay,
            string actionName,
            bool last)
        {
            yield return new WaitForSeconds(delay);

            if (actionName != null && onActionNameUpdateAsync != null)
            {
                onActionNameUpdateAsync(actionName);
            }

            if (last)
            {
                IsCompleted = true;
                onlyOnce = false;
            }
        }

        /// <summary>
        /// Returns the first index of the largest strictly positive delay, or 0 when none is
        /// positive; {2, 5, 5} gives 1 and {0, 0} gives 0.
        /// </summary>
        int GetMaximumDelayOrder()
        {
            int max = 0;
            float maxValue = 0f;

            for (int ii = 0; ii < delays.Length; ii++)
            {
                if (delays[ii] > maxValue)
                {
                    maxValue = delays[ii];
                    max = ii;
                }
            }

            return max;
        }

        public override void FastProcess()
        {
            StopAllCoroutines();
            coroutines.Clear();
        }
    }
}
