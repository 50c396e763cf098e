/*
 * Serializable exit popup root and message label. SetActive toggles the root and does nothing when
 * the root is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
 namespace telnotia
{
	[System.Serializable]
	public class ExitPopupInfo
	{
		public GameObject canvas;

		public Text text_message;

		public void SetActive(bool active)
		{
			if (this.canvas == null)
				return;
			this.canvas.SetActive(active);
		}
	}
}
