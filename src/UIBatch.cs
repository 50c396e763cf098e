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

        List<Button> childButtonList = new List<Button>(); //버튼들을 리스트로 관리

        private void Awake()
        {
            enabled = false;
        }

        public void ButtonBacth(BacthDirection bacthDir)
        {
            Vector3 center = FindCenterPosition(bacthDir);

            for (int i = 0; i < childButtonList.Count; i++)
            {
                Vector3 curVec = childButtonList[i].transform.localPosition;

                if (center[(int)bacthDir] > curVec[(int)bacthDir])
                {
                    float w = Mathf.Abs(Vector3.Distance(center, curVec));
                    curVec[(int)bacthDir] += w;
                    curVec[(int)bacthDir] -= w * uiScale;
                    childButtonList[i].transform.localPosition = curVec;
                }

                else if (center[(int)bacthDir] < curVec[(int)bacthDir])
                {
                    float w = Mathf.Abs(Vector3.Distance(center, curVec));
                    curVec[(int)bacthDir] -= w;
                    curVec[(int)bacthDir] += w * uiScale;
                    childButtonList[i].transform.localPosition = curVec;
                }
            }
        }

        public void ButtonOrderSorting(BacthDirection bacthDir)
        {
            for (int i = 0; i < childButtonList.Count; i++)
            {
                for (int j = 0; j < childButtonList.Count - 1; j++)
                {
                    float previous = childButtonList[j].transform.position[(int)bacthDir];
                    float next = childButtonList[j + 1].transform.position[(int)bacthDir];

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
        public void ButtonScaling()
        {
            for (int i = 0; i < childButtonList.Count; i++)
            {
                childButtonList[i].transform.localScale = new Vector3(uiScale, uiScale, uiScale);

                UIHoverEvent hvEvent = childButtonList[i].GetComponent<UIHoverEvent>();

                if (null == hvEvent)
                {
                    continue;
                }

                hvEvent.defaultScale = childButtonList[i].transform.localScale;
                hvEvent.hoverScale = childButtonList[i].transform.localScale.x * hvEvent.hoverScale;
            }
        }

        public void UIScaling()
        {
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

                FindAddChildButton(child);

                Button button = child.GetComponent<Button>();

                if (null == button)
                {
                    continue;
                }

                childButtonList.Add(button);
            }
        }

        public Vector3 FindCenterPosition(BacthDirection bacthDir)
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
