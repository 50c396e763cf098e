/*
 * Serializable holder for arrays of local positions, rotations and scales, with no logic of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;
using telnotia;

namespace telnotia
{
        [System.Serializable]
        public  class VRDataConfig
        {
                public Vector3[] localPosition;
                public Quaternion[] localRotation;
                public Vector3[] localScale;
        }
}
