/*
 * Collects the Buttons beneath a root and rearranges them. It can sort them by position along one
 * axis, scale them, and spread them from their average position along x (horizontal) or y
 * (Vertical); the enum value is used directly as the Vector3 component index. FindAddChildButton
 * must run first, since every other operation works on the collected list. The component disables
 * itself in Awake and acts only through these calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace telnotia
{
    public class UIBatch : MonoBehaviour
    {
        public enum BacthDirection
        {
            horizontal = 0,
            Vertical,
        }

        public enum UIType
        {
            Button = 0,
            Default,
        }

        public UIType uiType = UIType.Button;
        public BacthDirection bacthDirection = BacthDirection.horizontal;

        /// <summary>
        /// Filled only by FindAddChildButton and never cleared, so calling it twice on the same
        /// root adds each Button again.
        /// </summary>
        List<Button> childButtonList = new List<Button>(); //버튼들을 리스트로 관리

        private void Awake()
        {
            enabled = false;
        }

        public void ButtonBacth(BacthDirection batchDirection)
        {
            Vector3 center = FindCenterPosition(batchDirection);

            for (int i = 0; i < childButtonList.Count; i++)
            {
                Vector3 curVec = childButtonList[i].transform.localPosition;

                // A button below the center on the axis ends at cur - w * (uiScale - 1), farther
                // from the center; with uiScale 2, w 10 and x 40, it lands at 30. The mirrored
                // branch pushes buttons above the center upward, and a button exactly at the
                // center is left unmoved.
                if (center[(int)batchDirection] > curVec[(int)batchDirection])
                {
                    float w = Mathf.Abs(Vector3.Distance(center, curVec));
                    curVec[(int)batchDirection] += w;
                    curVec[(int)batchDirection] -= w * uiScale;
                    childButtonList[i].transform.localPosition = curVec;
                }

                else if (center[(int)batchDirection] < curVec[(int)batchDirection])
                {
                    float w = Mathf.Abs(Vector3.Distance(center, curVec));
                    curVec[(int)batchDirection] -= w;
                    curVec[(int)batchDirection] += w * uiScale;
                    childButtonList[i].transform.localPosition = curVec;
                }
            }
        }

        /// <summary>
        /// Bubble sort by world position on the axis, in ascending order, always making Count full
        /// passes; buttons with equal positions keep their order.
        /// </summary>
        public void ButtonOrderSorting(BacthDirection batchDirection)
        {
            for (int i = 0; i < childButtonList.Count; i++)
            {
                for (int j = 0; j < childButtonList.Count - 1; j++)
                {
                    float previous = childButtonList[j].transform.position[(int)batchDirection];
                    float next = childButtonList[j + 1].transform.position[(int)batchDirection];

                    if (previous > next)
                    {
                        var temp = childButtonList[j + 1];
                        childButtonList[j + 1] = childButtonList[j];
                        childButtonList[j] = temp;
                    }
                }
            }
        }

        public float uiScale = 2;
        /// <summary>
        /// Sets each button to a uniform uiScale. Where a UIHoverEvent exists, that scale becomes
        /// its rest scale and its hoverScale is multiplied by it, so 1.1 becomes 2.2 with uiScale
        /// 2, and a second call would raise it to 4.4.
        /// </summary>
        public void ButtonScaling()
        {
            for (int i = 0; i < childButtonList.Count; i++)
            {
                childButtonList[i].transform.localScale = new Vector3(uiScale, uiScale, uiScale);

                UIHoverEvent hoverEvent = childButtonList[i].GetComponent<UIHoverEvent>();

                if (null == hoverEvent)
                {
                    continue;
                }

                hoverEvent.defaultScale = childButtonList[i].transform.localScale;
                hoverEvent.hoverScale = childButtonList[i].transform.localScale.x * hoverEvent.hoverScale;
            }
        }

        public void UIScaling()
        {
            // Multiplies rather than sets, so each call scales the whole group again.
            transform.localScale *= uiScale;
        }

        public void FindAddChildButton(Transform root)
        {
            for (int i = 0; i < root.childCount; i++)
            {
                Transform child = root.GetChild(i);

                if (null == child)
                {
                    continue;
                }

                // Recurses before checking the child, so deeper Buttons are added ahead of their
                // parent in depth-first order; root itself is never checked.
                FindAddChildButton(child);

                Button button = child.GetComponent<Button>();

                if (null == button)
                {
                    continue;
                }

                childButtonList.Add(button);
            }
        }

        public Vector3 FindCenterPosition(BacthDirection batchDirection)
        {
            Vector3 sumVec = Vector3.zero;

            for (int i = 0; i < childButtonList.Count; i++)
            {
                sumVec += childButtonList[i].transform.localPosition;
            }

            return sumVec / childButtonList.Count;
        }
    }
}
