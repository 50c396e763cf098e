using UnityEngine;

namespace telnotia
{
    // Receiver of a unit animation's clip events; reverseAnimation tells them which way the clip plays.
    public class AnimationClipEvent : MonoBehaviour
    {
        public static bool reverseAnimation;
    }
}
