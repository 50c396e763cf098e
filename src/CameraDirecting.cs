/*
 * Graph node that starts one camera move through CameraSmooth from the JSON asset's name and an
 * orbital, then completes once CameraSmooth.Instance.on turns false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class CameraDirecting : Node
    {
        [HideInInspector]
        public TextAsset jsonAsset = default;

        [HideInInspector]
        public string orbital = default;

        protected override void DrawProperties()
        {
        }

        public override void Reinit()
        {
            base.Reinit();

            // Turning off the shared instance also ends the polling loop of any node still waiting
            // on it.
            CameraSmooth.Instance.on = false;
        }

        public override void Process()
        {
            // This check runs before the IsCompleted guard, so a missing asset or empty orbital
            // logs an error on every call and the node never completes.
            if (jsonAsset == null || orbital.Length == 0)
            {
                Debug.LogError("CameraDirecting.Process> jsonAsset == null || orbital.Length == 0");
                return;
            }

            if (IsCompleted)
            {
                return;
            }

            if (onlyOnce)
            {
                return;
            }
            onlyOnce = true;

            StopAllCoroutines();

            StartCoroutine(ProcessInternal());
        }

        IEnumerator ProcessInternal()
        {
            CameraSmooth.Instance.Start(jsonAsset.name, orbital, 0f);

            while (true)
            {
                if (!CameraSmooth.Instance.on)
                {
                    break;
                }
                yield return null;
            }

            IsCompleted = true;
            onlyOnce = false;
        }

        public override void FastProcess()
        {
        }
    }
}
