namespace telnotia
{ 
	using System;
	using System.IO;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using UnityEngine.Networking;

	// ver 1.0.0 - Lobby
	public class ModularClientLobby : MonoBehaviour
	{
		// ver 1.1.0 - asset bundle over the network
		public bool useRemoteResources;

		[Serializable]
		public class Product {
			public string desc;
			public Texture2D texture;
		}
		public List<Product> products = new List<Product>();

		public ProductScrollableList productScrollableList;

        public Canvas exitCanvas;

		void Awake()
		{
            //- Hide exitCanvas
            exitCanvas.gameObject.SetActive(false);

			// ver 1.2.1 - using streamingAssets resources only in building my tool
			if (ProductList.UseStreamingAssets)
			{
				var initSelected = true;
				foreach (var prod in products) {
					productScrollableList.Initialize (prod.desc, prod.texture, string.Empty, string.Empty, initSelected);
					initSelected = false;
				}
			}
			else {
				// ver 1.2.1 - using product infos regardless of resources location
				var initSelected = true;
				foreach (var productParam in ProductList.ProductInfos) {
					productScrollableList.Initialize (productParam.Desc, productParam.Texture, productParam.RemoteBundlesUrl, string.Empty, initSelected);
					initSelected = false;
				}
			}
		}

		private void Start()
		{
			SoundManager.Instance.PlayBackground("intro");
		}

		// ver 1.2.1 - using streamingAssets resources only in building my tool
		public void OnStartDownload()
		{
			if (ProductList.UseStreamingAssets) {
				// ver 1.1.0 - asset bundle
				DataParams.bundlesUrl = ProductElement.selectedElement.ProductName;
			}
			else {
				DataParams.bundlesUrl = ProductElement.selectedElement.BundlesUrl;
			}

			//- 사운드 중지
			SoundManager.Instance.StopBackground();

            SceneManager.LoadScene(Path.GetFileNameWithoutExtension("Assets/ModularAssets/ModularClient/Scenes/ModularClientAssetDownload.unity"));
		}

		//- ver 1.7.7 : 나가기
		public void OnExit(){
			exitCanvas.gameObject.SetActive(true);
		}

		//- for sound
		public void OnHoverSound(){
			SoundManager.Instance.Play ("hover");
		}

		//- for sound
		public void OnClickSound(){
			SoundManager.Instance.Play ("click");
		}

		//- for fail sound
		public void OnAlarmSound(){
			SoundManager.Instance.Play ("alarm");
		}


        // ver 1.8.1 - sound effect using EventHandler
        public void OnExit(EventHandler eventHandler) {
            OnExit();
        }
		public void OnHoverSound(EventHandler eventHandler) {
            OnHoverSound();
        }
		public void OnClickSound(EventHandler eventHandler) {
            OnClickSound();
        }
		public void OnAlarmSound(EventHandler eventHandler) {
            OnAlarmSound();
        }

		public void OnStartDownload(EventHandler eventHandler) {
            OnStartDownload();
        }
	}
}
