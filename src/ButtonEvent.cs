/*
 * Hover effect for a UI element. Pointer entry fires the shared static hover-sound callback,
 * scales x and y to hoverScale and shows the label; exit restores both. Start fetches the label
 * text from LanguagePack by key once and hides the label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
 namespace telnotia
{
	public class ButtonEvent : MonoBehaviour,
		IPointerEnterHandler,
		IPointerExitHandler
	{
		public float hoverScale = 1.1f;
		public Text textUI;

		public string text;

		public static System.Action onPlayHoverSound;

		void Start()
		{
			if (textUI != null)
			{
				textUI.gameObject.SetActive(false);
				textUI.text = LanguagePack.Instance.GetText(text);
			}
		}

		public void OnEnable()
		{
			// OnDisable does not reset the scale, so this clears any hover scale left over from a
			// disable while hovered.
			transform.localScale = Vector3.one;
		}

		public void OnDisable()
		{
			if (textUI != null)
			{
				textUI.gameObject.SetActive(false);
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (onPlayHoverSound != null)
			{
				onPlayHoverSound();
			}

			transform.localScale = new Vector3(hoverScale, hoverScale, 1f);
			if (textUI != null)
			{
				textUI.gameObject.SetActive(true);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			transform.localScale = new Vector3(1f, 1f, 1f);
			if (textUI != null)
			{
				textUI.gameObject.SetActive(false);
			}
		}
	}
}
