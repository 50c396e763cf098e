/*
 * Start fills the label with the LanguagePack text for the key and hides it. Show and Hide toggle
 * the label, and disabling this component always hides it.
 */
using UnityEngine;
using UnityEngine.UI;
 namespace telnotia
{
	public class ChangeTextLanguage : MonoBehaviour
	{
		public Text textUI;

		public string text;

		void Start()
		{
			if (textUI != null)
			{
				textUI.gameObject.SetActive(false);
				textUI.text = LanguagePack.Instance.GetText(text);
			}
		}

		public void OnDisable()
		{
			if (textUI != null)
			{
				textUI.gameObject.SetActive(false);
			}
		}

		public void Show()
		{
			if (textUI != null)
			{
				textUI.gameObject.SetActive(true);
			}
		}

		public void Hide()
		{
			if (textUI != null)
			{
				textUI.gameObject.SetActive(false);
			}
		}
	}
}
