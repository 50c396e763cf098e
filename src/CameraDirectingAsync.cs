/*
 * Graph node that schedules several camera moves, pairing each index of orbitals with the same
 * index of timelines and delays. Each usable entry gets a coroutine that waits its delay, starts a
 * CameraSmooth move from jsonAsset's name and the orbital, and polls until
 * CameraSmooth.Instance.on is false. Only the entry with the largest delay completes the node.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class CameraDirectingAsync : Node
    {
        [HideInInspector]
        public string[] orbitals = new string[0];

        [HideInInspector]
        public string[] timelines = new string[0];

        [HideInInspector]
        public float[] delays = new float[0];

        [HideInInspector]
        public bool showArray = default;
        [HideInInspector]
        public int arraySize = default;
        [HideInInspector]
        public Vector2 scrollPos = default;
        [HideInInspector]
        public AnimationClip aniClip = default;
        [HideInInspector]
        public bool useReverse = default;
        [HideInInspector]
        public TextAsset jsonAsset = default;

        /// <summary>
        /// Handles of the coroutines started by the last Process call, cleared together with
        /// StopAllCoroutines here and in FastProcess.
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

            if (onlyOnce)
            {
                return;
            }
            onlyOnce = true;

            // With no orbitals there is nothing to schedule, so the node completes at once and
            // clears onlyOnce.
            if (orbitals.Length == 0)
            {
                IsCompleted = true;
                onlyOnce = false;
                return;
            }

            StopAllCoroutines();
            coroutines.Clear();

            int max = GetMaximumDelayOrder();

            for (int ii = 0; ii < orbitals.Length; ii++)
            {
                // An entry with an empty orbital or timeline starts no move unless it holds the
                // largest delay; then it runs with a null orbital so the node can still complete.
                // timelines and delays must be at least as long as orbitals.
                bool valid = orbitals[ii].Length != 0 && timelines[ii].Length != 0;
                if (valid || ii == max)
                {
                    var coroutine = StartCoroutine(UpdateOrbital(delays[ii], valid ? orbitals[ii] : null, ii == max));
                    coroutines.Add(coroutine);
                }
            }
        }

        public override void FastProcess()
        {
            StopAllCoroutines();
            coroutines.Clear();
        }

        IEnumerator UpdateOrbital(
            float delay,
            string orbital,
            bool last)
        {
            yield return new WaitForSeconds(delay);

            // A null orbital starts no move but still waits below on the shared on flag, which any
            // running move keeps true.
            if (orbital != null)
                CameraSmooth.Instance.Start(jsonAsset.name, orbital, 0f);

            /// wait for smoothly ended
            while (true)
            {
                if (!CameraSmooth.Instance.on)
                {
                    break;
                }
                yield return null;
            }

            if (last)
            {
                IsCompleted = true;
                onlyOnce = false;
            }
        }

        /// <summary>
        /// Returns the first index of the largest strictly positive delay, or 0 when none is
        /// positive; {0.5, 2, 2} gives 1.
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
    }
}
