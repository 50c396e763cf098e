/*
 * Static helpers that reorder a canvas list by distance from a camera, then write each canvas's
 * sortingOrder from its list position; both skip inactive canvases.
 */
using System.Collections.Generic;
using UnityEngine;

namespace telnotia
{
    public class VRUISorting
    {
        /// <summary>
        /// End matches no case, so sorting with it never swaps and ordering with it changes
        /// nothing.
        /// </summary>
        public enum SortingType { Greater, Less, End }

        /// <summary>
        /// Canvas Sorting distance
        /// </summary>
        /// <param name="canvasList">Sorting List</param>
        /// <param name="cam">Camera the distance is measured from</param>
        public static void CanvasSortingDistance(List<Canvas> canvasList, Camera cam, SortingType sortingType)
        {
            for (int i = 0; i < canvasList.Count; i++)
            {
                if (canvasList[i].gameObject.activeSelf)
                {
                    float src = (cam.transform.position - canvasList[i].transform.position).magnitude;

                    for (int j = i + 1; j < canvasList.Count; j++)
                    {
                        if (canvasList[j].gameObject.activeSelf)
                        {
                            float dst = (cam.transform.position - canvasList[j].transform.position).magnitude;
                            // With Greater a farther canvas moves into slot i and src follows it,
                            // so distances 2, 5, 3 end as 5, 3, 2.
                            if (SortingOption(src, dst, sortingType))
                            {
                                Canvas canvasTemp = canvasList[i];
                                canvasList[i] = canvasList[j];
                                canvasList[j] = canvasTemp;
                                src = dst;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UI Sorting Set Order In Layer
        /// </summary>
        /// <param name="canvasList">Sorting List</param>
        public static void CanvasSortingOrderInLayer(List<Canvas> canvasList, SortingType sortingType)
        {
            switch(sortingType)
            {
                case SortingType.Greater:
                    for (int i = 0; i < canvasList.Count; i++)
                    {
                        if (canvasList[i].gameObject.activeSelf)
                            canvasList[i].sortingOrder = canvasList.Count - 1 - i;
                    }
                    break;
                case SortingType.Less:
                    for (int i = 0; i < canvasList.Count; i++)
                    {
                        if (canvasList[i].gameObject.activeSelf)
                            canvasList[i].sortingOrder = i;
                    }
                    break;
            }
        }

        /// <summary>
        /// Check sorting option
        /// </summary>
        public static bool SortingOption(float src, float dst, SortingType sortingType)
        {
            // True when dst belongs ahead of src: larger for Greater, smaller for Less; equal
            // distances never swap.
            switch(sortingType)
            {
                case SortingType.Greater:
                    if (src < dst)
                        return true;

                    break;
                case SortingType.Less:
                    if (src > dst)
                        return true;

                    break;
            }

            return false;
        }


    }
}
