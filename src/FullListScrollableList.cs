/*
 * Fills a vertical layout with one clickable entry per name and glides its ScrollRect to a chosen
 * entry. Initialize rebuilds the entries and jumps to the top. OnUpdateScrollRect marks one entry
 * selected and starts ScrollCoroutine, which eases the vertical position toward a target. Each new
 * glide, and any entry that calls OnStopScrolling, first stops the glide already running.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using System.Collections;

namespace telnotia
{
    public class FullListScrollableList : MonoBehaviour
    {
        public VerticalLayoutGroup verticalLayoutGroup;

        public GameObject layoutElement;

        public ScrollRect rcScroll;
        public float scrollSpeed = 10f;

        /// <summary>
        /// Handle of the glide in progress, shared by OnUpdateScrollRect and OnStopScrolling.
        /// </summary>
        private Coroutine coroutine;

        public void Initialize(List<string> unitNames, Action<int> onElementClicked)
        {
            FullListElement[] elements = verticalLayoutGroup.GetComponentsInChildren<FullListElement>();
            for (int i = elements.Length - 1; i >= 0; i--)
            {
                // DestroyImmediate rather than Destroy, so the child lookup in OnUpdateScrollRect
                // no longer sees old entries in the same frame.
                DestroyImmediate(elements[i].gameObject);
            }

            for (int i = 0; i < unitNames.Count; i++)
            {
                GameObject elementObject = Instantiate<GameObject>(layoutElement);
                elementObject.transform.SetParent(verticalLayoutGroup.transform);
                ResetTransform.Reset_Content(elementObject.transform);
                // Passing OnStopScrolling lets an entry cancel a glide that is in progress.
                elementObject.GetComponent<FullListElement>().Initialize(i, unitNames[i], OnStopScrolling, onElementClicked);
            }

            rcScroll.normalizedPosition = new Vector2(0.0f, 1.0f);

            OnStopScrolling();
        }

        public void OnUpdateScrollRect(int currentOrder, int totalCount)
        {
            // StartCoroutine cannot run on an inactive GameObject.
            if (gameObject.activeSelf == false)
            {
                return;
            }

            int max = totalCount - 1;
            // Spreads entries evenly over 0–1. With totalCount 5, max is 4 and unit is 0.25, so
            // order 2 gives vp 0.5. A single entry gives unit 0 and stays at the top.
            float unit = max > 0 ? 1.0f / max : 0.0f;

            float vp = 1.0f - unit * currentOrder;
            if (vp <= 0.0f)
            {
                vp = 0.0f;
            }

            if (currentOrder >= max)
            {
                currentOrder = max;
            }

            // Relies on child order matching the creation order from Initialize.
            verticalLayoutGroup.GetComponentsInChildren<FullListElement>()[currentOrder].Selected();

            OnStopScrolling();

            coroutine = StartCoroutine(ScrollCoroutine(vp));
        }

        public void OnStopScrolling()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Eases out: each frame moves by unscaledDeltaTime × scrollSpeed × the remaining gap. At
        /// speed 10 and 0.016 s frames, about 16% of the gap closes per frame, so going from 1.0
        /// toward 0.5 the first step lands at 0.92. Unscaled time keeps it moving while timeScale
        /// is 0.
        /// </summary>
        private IEnumerator ScrollCoroutine(float targetScrollAmount)
        {
            float currentScrollAmount = rcScroll.normalizedPosition.y;
            bool dir = currentScrollAmount > targetScrollAmount;
            bool processing = true;
            while (processing)
            {
                if (dir)
                {
                    if (currentScrollAmount < targetScrollAmount + 0.001f)
                    {
                        processing = false;
                    }
                }
                else
                {
                    if (currentScrollAmount > targetScrollAmount - 0.001f)
                    {
                        processing = false;
                    }
                }

                float remain = targetScrollAmount - currentScrollAmount;
                rcScroll.normalizedPosition += new Vector2(0.0f, Time.unscaledDeltaTime * scrollSpeed * remain);
                currentScrollAmount = rcScroll.normalizedPosition.y;

                yield return null;
            }

            rcScroll.normalizedPosition = new Vector2(0.0f, targetScrollAmount);
        }
    }
}
