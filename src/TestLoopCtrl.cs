/*
 * Pressing F8 adds a Highlighter to the target flashing in red when none exists, or turns off and
 * destroys the current one.
 */
using UnityEngine;
 namespace telnotia
{
	public class TestLoopCtrl : MonoBehaviour
	{
		HighlightingSystem.Highlighter highlighter;
		public GameObject target;
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.F8))
			{
				if (highlighter != null)
				{
					highlighter.FlashingOff();
					DestroyImmediate(highlighter);
				}
				else
				{
					highlighter = target.AddComponent<HighlightingSystem.Highlighter>();
					highlighter.FlashingOn(Color.red, Color.red, 1.0f);
				}

			}
		}
	}
}
