/*
 * Login screen that saves account settings, then either loads the lobby scene at once (streaming
 * assets) or logs in over HTTP, fetches the contents list, turns each entry with images into a
 * ProductList entry and downloads its image. Control passes through callbacks: OnClickLogin,
 * OnLogin, OnContentsList, one OnImageDownloadCompleted per image, then WaitToDownload loads the
 * lobby once every remaining product is downloaded. Progress is also reported over the TCP API.
 */
namespace telnotia
{ 
	using System.Collections;

	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;
	using System.IO;

    // ver 1.1.0 - Startup
    public class ModularClientStartup : MonoBehaviour {

		public InputField userIdInput;
		public InputField passwordInput;

        public Text userIdText;        
        public InputField pwInputField;
		public Button loginButton;

		public Toggle rememberToggle;
		public Toggle useVRDevice;

		public Text notice;

		bool firstPassedClickSound;

		public bool useStreamingAssets;	// ver 1.2.1 - using streamingAssets files

        //- for login
        public void OnClickLogin () {

            // With remember off the saved credentials are blanked, but both toggle states are
            // saved either way.
            if (rememberToggle.isOn) {
				AccountRecord.userId = userIdInput.text;
				AccountRecord.password = passwordInput.text;
			}
			else {
				AccountRecord.userId = string.Empty;
				AccountRecord.password = string.Empty;
			}

			AccountRecord.rememberAccountCheck = rememberToggle.isOn;
			AccountRecord.useVRDeviceCheck = useVRDevice.isOn;
			AccountRecord.Save ();

			// ver 1.2.1 - using streamingAssets files
			if (useStreamingAssets) {
				// The streaming-assets path skips the ID check and the HTTP login; it loads the
				// lobby and sends the TCP menu-move message.
				TransitToLobby ();
				Singleton<TCPAPI>.Instance.Send_MENU_MOVE_MENUSCENE();
				return;
			}

			// Only the non-streaming path reaches this check; an empty ID or password stops here
			// with a notice.
			if (userIdInput.text.Length == 0 || pwInputField.text.Length == 0) {
				notice.text = "Please enter your ID or Password.";
				return;
			}
			
			//- HTTP API >> Login
			Singleton<NetworkAPI>.Instance.Login(userIdText.text, pwInputField.text, OnLogin);
            // The HTTP login runs as a coroutine and its callback comes after a yield, so this TCP
            // login message is sent before OnLogin runs.
            Singleton<TCPAPI>.Instance.Send_MENU_LOGIN(userIdText.text);
        }

        /// <summary>
        /// Error callback shared by the login and contents-list responses; it plays the fail sound
        /// and shows the failure notice.
        /// </summary>
        private void OnError(string err)
		{
			OnLoginFailed ();

			Debug.Log("ModularClientStartup.OnError> Error: " + err);
		}

		private void OnLogin(object param)
		{
            // CallbackLogin stores the token on success, and the contents-list request needs it
            // for its AUTHORIZATION header.
            if (Singleton<NetworkAPI>.Instance.CallbackLogin(param, OnError))
            {
				notice.text = "";

				Debug.Log("Success to login");
            	Singleton<TCPAPI>.Instance.Send_MENU_UPDATE("Request Contents List");
 
				Singleton<NetworkAPI>.Instance.ContentsList(OnContentsList);
            }
		}

		void OnContentsList(object param)
		{
			//- ver 1.1.0 : 로그인 성공 하면 컨텐츠 리스트 가져오기.
			if (Singleton<NetworkAPI>.Instance.CallbackContentsList(param, OnError))
			{
				Singleton<NetworkAPI>.Instance.LogContents();

                //- image url 파싱해서 다운
                string[] imageSepList = { "@@", "||" };
				
                foreach (var data in Singleton<NetworkAPI>.Instance.GetContentsList())
                {
                    if (!string.IsNullOrEmpty(data.imageArr))
					{
						// imageArr is split on either @@ or ||, and element 1 is appended to the
						// imageUrl base, e.g. a@@b||c gives a, b, c and uses b; an imageArr with
						// no separator has no element 1 and throws.
						string[] imageUrlSplit = data.imageArr.Split(imageSepList, System.StringSplitOptions.None);
						var productParam = new ProductList.ProductParam() 
						{
							Desc = data.name, 
							RemoteImageUrl = data.imageUrl + imageUrlSplit[1],
							RemoteBundlesUrl = data.fileUrl,	// ver 1.1.0 : asset bundle
							IsDownloaded = false, 
							Texture = null
						};

						// Appends to the static list without clearing it, so entries from earlier
						// calls remain.
						ProductList.ProductInfos.Add(productParam);
					}
                }

				foreach (var productParam in ProductList.ProductInfos) {
					// One downloader component is added per product, because each StartDownload
					// stops any coroutine already running on its component.
					var imageDownloader = this.gameObject.AddComponent<RemoteImageDownloader>();
					if (imageDownloader == null)
						continue;
					// Removing before adding keeps the handler subscribed only once.
					imageDownloader.onDownloadCompleted -= OnImageDownloadCompleted;
					imageDownloader.onDownloadCompleted += OnImageDownloadCompleted;
					imageDownloader.StartDownload(productParam.RemoteImageUrl);
				}

				StartCoroutine(WaitToDownload());
			}
		}

		void OnImageDownloadCompleted(string url, Texture2D resultTexture)
		{
			if (resultTexture == null)
			{
				// the lobby shows each product with its image, so one without it is left out
				ProductList.ProductInfos.RemoveAll( x => x.RemoteImageUrl == url);
				return;
			}

			// Matches by URL; the first product with that URL gets the texture and is flagged
			// done, which WaitToDownload checks.
			var productParam = ProductList.ProductInfos.Find( x => x.RemoteImageUrl == url);
				productParam.Texture = resultTexture;
				productParam.IsDownloaded = true;

			Debug.LogFormat("OnImageDownloadCompleted> url({0})", url);
		}

		/// <summary>
		/// Polls once per frame until every product still in the list is flagged downloaded; failed
		/// images are removed in OnImageDownloadCompleted so they do not hold the loop, and an
		/// empty list passes on the first check.
		/// </summary>
		IEnumerator WaitToDownload()
		{
			while (true) {
				bool isAllDone = true;

				foreach (var productParam in ProductList.ProductInfos) {
					if (productParam.IsDownloaded == false)
						isAllDone = false;
				}

				if (isAllDone)
					break;

				yield return null;
			}

        	Singleton<TCPAPI>.Instance.Send_MENU_UPDATE("Contents 대표 이미지 다운로드 완료");

			TransitToLobby();
		}

		void TransitToLobby()
		{
            SceneManager.LoadScene(Path.GetFileNameWithoutExtension("Assets/ModularAssets/ModularClient/Scenes/ModularClientLobby.unity"));
        }

		public void OnLoginFailed()
		{
			OnFailSound();

			notice.text = "Login failed! \nPlease re-enter your ID and Password";
		}

		void Awake() 
		{
			notice.text = string.Empty;

			firstPassedClickSound = false;

			// ver 1.2.1 - using streamingAssets files
			ProductList.UseStreamingAssets = useStreamingAssets;

			// for tab key
			userIdInput.Select ();

			// Load fills AccountRecord before Start copies its values into the fields and toggles.
			AccountRecord.Load ();
		}

		void Start()
		{
			userIdInput.text = AccountRecord.userId;
			passwordInput.text = AccountRecord.password;
			rememberToggle.isOn = AccountRecord.rememberAccountCheck;
			useVRDevice.isOn = AccountRecord.useVRDeviceCheck;

			SoundManager.Instance.PlayBackground ("intro");
		}

		// Update is called once per frame
		void Update () {

			//- ver1.7.6 : inputfield로 focus 이동하기.
			if (Input.GetKeyUp(KeyCode.Tab)) {
				// Tab moves focus from ID to password to the login button; from any other control
				// it does nothing.
				if (userIdInput.isFocused) {
					passwordInput.Select ();
				}
				else if (passwordInput.isFocused) {
					loginButton.Select ();
				}
			}

			// Set true at the end of the first Update, so click, toggle and input-field sounds
			// raised earlier, such as by Start assigning the toggles, stay silent.
			firstPassedClickSound = true;
		}

		//- for new account
		public void OnNewAccount(){
			Debug.Log ("ModularClientStartup.OnNewAccount> ");
		}

		//- input text end edit
		public void OnUserIdEndEdit(string value){
		}

		//- input text end edit
		public void OnPasswordEndEdit(string value){
		}

		//- add sounds
		public void OnToggleRememberAccount (bool isChecked)
		{
			if (!firstPassedClickSound)
				return;

			OnClickSound ();
		}

		//- add sounds
		public void OnToggleUseVRDevice (bool isChecked)
		{
			if (!firstPassedClickSound)
				return;

			OnClickSound ();
		}


		//- for mouse on event
		public void OnHoverSound(){
			SoundManager.Instance.Play ("hover");
		}

		//- for mouse click event
		public void OnClickSound(){
			if (!firstPassedClickSound)
				return;

			SoundManager.Instance.Play ("click");
		}

		//- for inputfield
		public void OnInputFieldSound(){
			if (!firstPassedClickSound)
				return;

			SoundManager.Instance.Play ("ruler_snap");
		}

		//- for fail sound
		public void OnFailSound(){			
			SoundManager.Instance.Play ("alarm");
		}
		
		// ver 1.9.7 - Exit with a click sound
		public void OnClickExit () {
			SoundManager.Instance.Play ("click");
			
			// ver 1.9.7 - Exit using Sound Manager
			SoundManager.Instance.GracefulClosing();
		}
	}
}
