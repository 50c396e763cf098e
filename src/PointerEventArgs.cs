using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

namespace telnotia
{
    // What a laser pointer hits: the nearest target, its distance and point, and everything under the ray.
    public struct PointerEventArgs
    {
        public SteamVR_Input_Sources fromInputSource;
        public GameObject target;
        public float distance;
        public Vector3 point;
        public List<GameObject> hoverList;
    }
}
