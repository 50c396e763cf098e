/*
 * Serializable state for an image detail popup. UpdateSprites shows the canvas, replaces the
 * ImageSlotHandler children of content with one slotPrefab copy per sprite, gives each copy the
 * scroll view size, and resets the content position. RemoveSprites destroys the slots, hides the
 * canvas and sets the scrollbar back to 1. TwinkleContinuedImage is a coroutine that pulses
 * detailContinued while ContinuedImageActivated stays true; UpdateSprites sets that flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
 namespace telnotia
{
	[System.Serializable]
	public class DetailPopupInfo
	{
		public Canvas canvas;
		public ScrollRect scrollRect;
		public Scrollbar scrollbar;

		public GameObject content;
		public GameObject slotPrefab;

		bool showDetailPopup;

		public bool ShowDetailPopup
		{
			get
			{
				return this.showDetailPopup;
			}

			set
			{
				this.showDetailPopup = value;
			}
		}

		public void Initialize()
		{
			this.showDetailPopup = false;
			if (this.canvas != null)
			{
				this.canvas.gameObject.SetActive(false);
			}
		}

		public bool UpdateSprites(List<Sprite> sprites)
		{
			// Returns false and changes nothing when any of these references is unassigned.
			if (this.canvas == null || this.content == null || this.slotPrefab == null || this.detailContinued == null)
				return false;

			this.canvas.gameObject.SetActive(true);

			foreach (var slot in this.content.GetComponentsInChildren<ImageSlotHandler>())
			{
				// DestroyImmediate removes old slots at once, so later GetComponentsInChildren
				// calls on content no longer find them.
				GameObject.DestroyImmediate(slot.gameObject);
			}

			// Every slot receives the same size, read once from the scroll view before the loop.
			Vector2 contentSize = this.scrollRect.GetComponent<RectTransform>().sizeDelta;

			foreach (Sprite sprite in sprites)
			{
				GameObject slotObject = GameObject.Instantiate(this.slotPrefab);
				slotObject.transform.SetParent(this.content.transform);
				ResetTransform.DefaultReset_Local(slotObject.transform);
				slotObject.GetComponent<Image>().sprite = sprite;
				slotObject.GetComponent<ImageSlotHandler>().ContentSize = contentSize;
			}

			this.content.transform.localPosition = Vector3.zero;

			this.showDetailPopup = true;
			// The marker image stays disabled until TwinkleContinuedImage runs, and it runs only
			// while this flag is true.
			this.continuedImageActivated = true;
			this.detailContinued.enabled = false;

			return true;
		}

		public void RemoveSprites()
		{
			if (this.canvas == null || this.content == null || this.slotPrefab == null)
				return;

			foreach (var slot in this.content.GetComponentsInChildren<ImageSlotHandler>())
			{
				GameObject.DestroyImmediate(slot.gameObject);
			}
			this.canvas.gameObject.SetActive(false);
			this.showDetailPopup = false;

			this.scrollbar.value = 1f;
		}

		public void SetActive(bool active)
		{
			this.scrollbar.value = 1f;
			this.canvas.gameObject.SetActive(active);
		}
		public Image detailContinued;
		public float preScrollbarValue = 0f;

		TwinkleInfo twinkleInfo;
		bool continuedImageActivated = false;

		public bool ContinuedImageActivated
		{
			get
			{
				return continuedImageActivated;
			}

			set
			{
				continuedImageActivated = value;
			}
		}

		public IEnumerator TwinkleContinuedImage()
		{
			// Runs only when the scrollbar is exactly 1, the value that RemoveSprites and
			// SetActive reset it to; otherwise the coroutine ends at once.
			if (this.detailContinued != null && this.scrollbar.value == 1f)
			{
				this.detailContinued.enabled = true;
				yield return null;
				while (continuedImageActivated)
				{
					var color = this.detailContinued.GetComponent<Image>().color;
					// towardIncrement starts false, so alpha falls from 1 by 1.3 per unscaled
					// second. It reaches the 0.2 floor after about 0.62 s and then climbs back.
					// Unscaled time keeps the pulse running when timeScale is 0.
					color.a += Time.unscaledDeltaTime * TwinkleInfo.speed * (twinkleInfo.towardIncrement ? 1f : -1f);
					if (color.a < TwinkleInfo.minAlpha)
					{
						color.a = TwinkleInfo.minAlpha;
						twinkleInfo.towardIncrement = true;
					}
					else if (color.a > TwinkleInfo.maxAlpha)
					{
						color.a = TwinkleInfo.maxAlpha;
						twinkleInfo.towardIncrement = false;
					}
					this.detailContinued.GetComponent<Image>().color = color;
					yield return null;
				}
				// Once the flag is cleared, alpha goes back to 1 and the image is hidden, so the
				// next run starts fully opaque.
				var colorTmp = this.detailContinued.GetComponent<Image>().color;
				colorTmp.a = 1f;
				this.detailContinued.GetComponent<Image>().color = colorTmp;
				this.detailContinued.enabled = false;
			}
		}

		struct TwinkleInfo
		{
			public const float speed = 1.3f;
			public const float minAlpha = 0.2f;
			public const float maxAlpha = 1.0f;
			public bool towardIncrement;
		}
	}
}
