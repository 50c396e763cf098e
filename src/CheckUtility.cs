/*
 * Projects a world-space point to screen space with the given camera and reports whether that
 * screen point falls inside the given UI rectangle.
 */
using UnityEngine;

namespace telnotia
{
    public class CheckUtility : MonoBehaviour
    {
        public static bool CheckPointInsideRect(Camera cam, RectTransform rectTransform, Vector3 position)
        {
            //적절한 카메라 없으면 정확하지가 않아짐.
            var pos = RectTransformUtility.WorldToScreenPoint(cam, position);

            if (RectTransformUtility.RectangleContainsScreenPoint(rectTransform, pos, cam))
            {
                return true;
            }

            return false;
        }
    }
}
