/*
 * Static linear searches that report whether a transform appears among the first length entries of
 * a list or array, plus a recursive walk up a transform's ancestors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace telnotia
{
    public class FindUtilty
    {
        /// <summary>
        /// Scans only indices below length, so length must not exceed list.Count; null entries are
        /// skipped rather than compared.
        /// </summary>
        public static bool FindTarget(List<GameObject> list, int length, Transform target)
        {
            for (int i = 0; i < length; i++)
            {
                if (null == list[i])
                {
                    continue;
                }

                if (list[i].transform == target)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool FindTarget(Transform[] array, int length, Transform target)
        {
            for (int i = 0; i < length; i++)
            {
                if (array[i] == target)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool FindTarget(RaycastHit[] array, int length, GameObject target)
        {
            for (int i = 0; i < length; i++)
            {
                // Matches only when the hit's transform is exactly the target's transform, not a
                // child or parent of it.
                if (array[i].transform == target.transform)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>  재귀 함수 쓰고 싶은 만큼 자신의 부모를 타고 올라가면서 확인 </summary>	
        public static bool FindCheckParent(Transform src, Transform target)
        {
            // Reaching the root without meeting target ends the search with false; src itself is
            // never compared, so passing the same transform as both arguments does not match.
            if (null == src.parent)
            {
                return false;
            }

            if (src.parent == target)
            {
                return true;
            }

            if (FindCheckParent(src.parent, target))
            {
                return true;
            }
            return false;
        }
    }
}
