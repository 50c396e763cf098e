/*
 * A slot entry that passes itself to the onClick delegate when clicked, if one is assigned, and
 * can recolor the Image on its own object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace telnotia
{
    public class SlotItemHandler : MonoBehaviour, IPointerClickHandler
    {
        public Image image;
        public Text description;

        public Action<SlotItemHandler> onClick;

        void Start()
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (null != onClick)
            {
                onClick(this);
            }
        }

        /// <summary>
        /// Uses the Image on this object, which need not be the one in the image field.
        /// </summary>
        public void OnColorChanged(Color col)
        {
            GetComponent<Image>().color = col;
        }

        public void OnFontChanged(bool bold)
        {
        }
    }
}
