/*
 * Persistent overlay, toggled with Left Ctrl + Left Shift + 6, that shows one line of text.
 * StartChecking and EndChecking time the real-time interval between them and write it into that
 * text, but only while the overlay is on.
 */
using UnityEngine;

namespace telnotia
{
    // TC6 활성화/비활성화 표시
	public class ModularTC6 : MonoBehaviour {

		private static bool isTc6Testing;
		private static string text;

		void Awake () {
			isTc6Testing = false;
			text = "TC6 Activation";

			// 화면전환되서 GUI가 초기화되어도 계속 GUI가 표시되도록 
			DontDestroyOnLoad(this.gameObject);
		}

		// Update is called once per frame
		void Update () {
			if (Input.GetKey(KeyCode.LeftControl) && 
				Input.GetKey(KeyCode.LeftShift) &&
                 Input.GetKeyDown(KeyCode.Alpha6))
            {
                isTc6Testing = !isTc6Testing;
				checking = false;
			}
		}

		void OnGUI(){
			if (isTc6Testing == false)
				return;

			int screenWidth = Screen.width;
			int screenHeight= Screen.height;

			GUIStyle guiStyle = new GUIStyle();
			guiStyle.alignment = TextAnchor.MiddleLeft;
			// Sizes scale with the screen: at a height of 1080 the font is 1080*2/100 = 21 and the
			// box 1080*3/100 = 32 pixels high, placed 25 pixels from the top.
			guiStyle.fontSize = screenHeight*2/100;
			guiStyle.normal.textColor = Color.white;

			Rect rect = new Rect(0, 25, screenWidth, screenHeight*3/100);
			GUI.Box(rect, "");
			
			GUI.Label(rect, text, guiStyle);
		}

        //- calc check fps for tc6 evaluation 0.1
        static float startCheckTime;
        static bool checking = false;
		public static void StartChecking(){
			if (isTc6Testing == false)
				return;

			startCheckTime = Time.realtimeSinceStartup;
			checking = true;
		}        

		public static void EndChecking(){
			if (isTc6Testing == false)
				return;

			float elapsed = Time.realtimeSinceStartup - startCheckTime;
			text = string.Format("TC6> Elapsed(sec): {0:0.00000000}", elapsed);
		}

    }
}
