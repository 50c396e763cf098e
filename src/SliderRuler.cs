/*
 * Positions one tick relative to the rect's minimum corner. For example, width 400, total 5 and
 * order 2 give a spacing of 400 × 0.975 / 4 = 97.5, so x = rect.x + 195 and y = rect.y +
 * heightOffset.
 */
using UnityEngine;

namespace telnotia
{
    public class SliderRuler : MonoBehaviour
    {
        public void Initialize(RectTransform rt, int total, int order, float heightOffset)
        {
            total -= 1;
            var w = rt.rect.width * 0.975f / total; //바와 눈금의 사소한 차이에서 오는 오류니까....
            var pos = rt.rect.position;
            pos.x += w * order;
            pos.y = rt.rect.position.y + heightOffset;
            transform.localPosition = pos;
        }
    }
}
