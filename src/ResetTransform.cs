/*
 * Static helpers that reset a transform to identity rotation and unit scale; position is zeroed
 * locally, zeroed in world space, or only its depth is zeroed.
 */
using UnityEngine;

namespace telnotia
{
    public class ResetTransform
    {
        public static void DefaultReset_Local(Transform trans)
        {
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }

        public static void DefaultReset_World(Transform trans)
        {
            trans.position = Vector3.zero;
            trans.rotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }

        public static void Reset_Content(Transform trans)
        {
            // Keeps local x and y and zeroes only z, so the element lies in its parent's plane.
            trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, 0);
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }
    }
}
