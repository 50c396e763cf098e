/*
 * Builds a row of tick marks from rulerPrefab under this object and enlarges the tick that matches
 * the current slider position. OnRulerInitialized destroys the old ticks and creates count + 1
 * hidden ones, each placed by SliderRuler. OnRulerActivated shows or hides all of them.
 * OnRulerUpdated scales the current tick by hoverScale and restores the others to their default
 * scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace telnotia
{
    public class SliderEvent : MonoBehaviour
    {
        List<GameObject> rulerObjects = new List<GameObject>();

        public GameObject rulerPrefab;
        public RectTransform rectTransform;

        public float heightOffset = 35;

        /// <summary>
        /// Last index passed to OnRulerUpdated; reset to -1 on initialization so that the next
        /// update always rescales.
        /// </summary>
        int prevOrder = -1;
        public float hoverScale = 3f;

        Vector3 defaultScaleVector;

        void ClearRulers()
        {
            for (var i = rulerObjects.Count - 1; i >= 0; i--)
            {
                DestroyImmediate(rulerObjects[i].gameObject);
            }
            rulerObjects.Clear();
        }

        public void OnRulerInitialized(int count)
        {
            ClearRulers();
            prevOrder = -1;

            // count segments need count + 1 ticks; for example, count 4 gives ticks 0 to 4, one at
            // each end and three between.
            int length = count + 1;

            for (int i = 0; i < length; i++)
            {
                GameObject go = Instantiate(rulerPrefab);

                // The prefab's own scale is read before reparenting and put back afterwards,
                // because Reset_Content sets the scale to one.
                Vector3 scale = go.transform.localScale;
                go.transform.SetParent(gameObject.transform);
                ResetTransform.Reset_Content(go.transform);

                go.transform.localScale = scale;

                go.GetComponent<SliderRuler>().Initialize(rectTransform, length, i, heightOffset);
                go.SetActive(false);

                rulerObjects.Add(go);
            }

            if (rulerObjects.Count > 0)
            {
                defaultScaleVector = rulerObjects[0].transform.localScale;
            }
        }

        public void OnRulerActivated(bool active)
        {
            foreach (var ruler in rulerObjects)
            {
                ruler.gameObject.SetActive(active);
            }
        }

        public void OnRulerUpdated(int current)
        {
            if (current < 0 || current > rulerObjects.Count)
            {
                return;
            }

            // Repeated calls with the same index return early, so scales are written only when the
            // index changes.
            if (current == prevOrder)
            {
                return;
            }

            prevOrder = current;

            for (int i = 0; i < rulerObjects.Count; i++)
            {
                if (i == current)
                {
                    // z is fixed at 1 rather than scaled; with a default scale of (1,1,1) and
                    // hoverScale 3, the current tick becomes (3,3,1).
                    rulerObjects[i].transform.localScale = new Vector3(defaultScaleVector.x * hoverScale, defaultScaleVector.y * hoverScale, 1);
                }
                else
                {
                    rulerObjects[i].transform.localScale = defaultScaleVector;
                }
            }
        }

    }
}
