using UnityEngine;

namespace telnotia
{
    // One image slot of a detail popup; ContentSize is the size the slot takes in its scroll view.
    public class ImageSlotHandler : MonoBehaviour
    {
        public Vector2 ContentSize
        {
            get { return GetComponent<RectTransform>().sizeDelta; }
            set { GetComponent<RectTransform>().sizeDelta = value; }
        }
    }
}
