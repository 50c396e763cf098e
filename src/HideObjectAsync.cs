/*
 * Flow node that first sets every object in hiddenObjects to the start state (active unless
 * useReverse), then flips each object after its own delay in seconds, with one coroutine per
 * object. The object with the largest delay carries the completion flag, so the node reports
 * IsCompleted once that last flip has run. Reinit restores the start state and FastProcess jumps
 * straight to the end state, both after stopping any running coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace telnotia
{
    public class HideObjectAsync : Node
    {
        [HideInInspector]
        public GameObject[] hiddenObjects = new GameObject[0];

        [HideInInspector]
        public string[] timelines = new string[0];

        [HideInInspector]
        public AnimationClip aniClip;

        [HideInInspector]
        public float[] delays = new float[0];

        [HideInInspector]
        public bool useReverse;

        [HideInInspector]
        public bool showArray;

        [HideInInspector]
        public int arraySize;

        [HideInInspector]
        public Vector2 scrollPos;

        List<Coroutine> coroutines = new List<Coroutine>();

        public override void Initialize(int id, Vector2 position, object nodeType, ConnectionInternal.ConnectionType connectionType, Vector2 bound, int labelWidth, Color color)
        {
        }

        protected override void DrawProperties()
        {
        }

        public override void Reinit()
        {
            base.Reinit();

            StopAllCoroutines();
            coroutines.Clear();

            foreach (GameObject hiddenObject in hiddenObjects)
            {
                if (hiddenObject == null) continue;
                hiddenObject.SetActive(!useReverse);
            }
        }

        public override void Process()
        {
            if (IsCompleted) return;

            if (onlyOnce) return;
            onlyOnce = true;

            foreach (GameObject hiddenObject in hiddenObjects)
            {
                if (hiddenObject == null) continue;
                hiddenObject.SetActive(!useReverse);
            }

            // error handling: nothing to hide.
            if (hiddenObjects.Length == 0)
            {
                IsCompleted = true;
                onlyOnce = false;

                return;
            }

            // initialize waiting objects.
            StopAllCoroutines();
            coroutines.Clear();

            // Pending flips from an earlier run were stopped above. delays is read with the same
            // index, so it needs at least as many entries as hiddenObjects.
            int maxIndex = GetMaximumDelayOrder();
            for (int i = 0; i < hiddenObjects.Length; i++)
            {
                // A null slot is skipped unless it carries completion; that coroutine still runs,
                // so the node can finish.
                if (hiddenObjects[i] == null && i != maxIndex) continue;
                Coroutine co = StartCoroutine(Hide(hiddenObjects[i], delays[i], i == maxIndex));
                coroutines.Add(co);
            }
        }

        /// <summary>
        /// Returns the index of the first strictly largest positive delay; ties keep the earlier
        /// index, and delays that are all zero or negative give 0. For example, [0.5, 2, 2] gives
        /// 1.
        /// </summary>
        int GetMaximumDelayOrder()
        {
            // get maximum delay order.
            int retval = 0;
            float compareValue = 0.0f;
            for (int i = 0; i < delays.Length; i++)
            {
                if (delays[i] > compareValue)
                {
                    compareValue = delays[i];
                    retval = i;
                }
            }

            return retval;
        }

        /// <summary>
        /// Waits delay seconds of scaled game time, then sets the object to the end state; only the
        /// coroutine marked isLast completes the node.
        /// </summary>
        IEnumerator Hide(GameObject target, float delay, bool isLast)
        {
            yield return new WaitForSeconds(delay);

            if (target != null)
            {
                target.SetActive(useReverse);
            }

            if (isLast)
            {
                IsCompleted = true;
                onlyOnce = false;
            }
        }

        public override void FastProcess()
        {
            StopAllCoroutines();
            coroutines.Clear();

            foreach (GameObject hiddenObject in hiddenObjects)
            {
                if (hiddenObject == null) continue;
                hiddenObject.SetActive(useReverse);
            }
        }
    }
}
