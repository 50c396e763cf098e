/*
 * Drives the bundle download screen. Start adds an AssetBundleDownloader to this GameObject,
 * points its start, progress and completion callbacks at the UI updates here, and starts
 * downloading from DataParams.bundlesUrl. On success the screen reports to the server, waits two
 * seconds and loads the downloader's startup scene from its bundle. On failure it shows the error
 * popup, whose buttons call OnRetry or OnGotoLobby, and a retry reuses the same downloader and
 * address.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

namespace telnotia
{
    public class ModularClientAssetDownload : MonoBehaviour
    {
        private AssetBundleDownloader assetBundleDownloader;
        private string dataServerAddress;

        public UnityEngine.UI.Slider downloadSlider;
        public UnityEngine.UI.Text downloadFilename;
        public UnityEngine.UI.Text downloadPercent;
        public UnityEngine.UI.Text downloadTransferred;
        public UnityEngine.UI.Text downloadBytesDeco;

        public Canvas errorPopup;

        /// <summary>
        /// Hides the popup and reads the address before Start needs it.
        /// </summary>
        void Awake()
        {
            HideErrorPopup();

            dataServerAddress = DataParams.bundlesUrl;
        }

        void Start()
        {
            ResetSlider();

            assetBundleDownloader = this.gameObject.AddComponent<AssetBundleDownloader>();
            if (assetBundleDownloader != null)
            {
                assetBundleDownloader.onStart = OnStart;
                assetBundleDownloader.onDownloading = OnDownloading;
                assetBundleDownloader.onCompleted = OnCompleted;

                assetBundleDownloader.StartDownload(dataServerAddress, ProductList.UseStreamingAssets);
            }
        }

        /// <summary>
        /// Shows which bundle of how many is loading, e.g. "(2 of 5)", with sizes in thousands of
        /// bytes.
        /// </summary>
        void OnStart(string bundleName, int order, int total, ulong totalSize)
        {
            downloadSlider.value = 0.0f;
            downloadFilename.text = string.Format("{0} ({1} of {2})", bundleName, order, total);

            downloadPercent.text = string.Format("Downloading {0} %",0);
            // Integer division by 1000, so 2,500,000 bytes shows as "2,500"; the "#,###" format
            // prints 0 as an empty string.
            downloadTransferred.text = string.Format("{0} / {1}", 0, string.Format("{0:#,###}", totalSize/1000));

            downloadBytesDeco.text = "KBytes";
        }

        void OnDownloading(string bundleName, float percent, ulong tranferred, ulong totalSize)
        {
            downloadSlider.value = percent;
            // percent runs from 0 to 1 and is truncated, so 0.456 shows 45.
            downloadPercent.text = string.Format("Downloading {0} %",(int)(percent * 100));

            downloadBytesDeco.text = "KBytes";
            downloadTransferred.text = string.Format("{0} / {1}", string.Format("{0:#,###}", tranferred / 1000), string.Format("{0:#,###}", totalSize / 1000));
        }

        void OnCompleted(AssetBundleDownloader.ErrorCode errorCode, string detail = "")
        {
            downloadSlider.value = 1.0f;
            downloadFilename.text = string.Empty;
            downloadTransferred.text = string.Empty;
            downloadBytesDeco.text = string.Empty;

            if (errorCode == AssetBundleDownloader.ErrorCode.Success)
            {
                downloadPercent.text = "Download 100 %";

                // Restores normal time before the scene switch.
                Time.timeScale = 1f;
                Singleton<TCPAPI>.Instance.Send_MENU_UPDATE("모든 번들 다운 완료");

                // Called by name after a delay, so the finished message stays visible for two
                // seconds; the string must match the LoadScene method name.
                Invoke("LoadScene",2);
            }
            else if (errorCode == AssetBundleDownloader.ErrorCode.Timeout)
            {
                downloadPercent.text = "Timeout Error";
            }
            else if (errorCode == AssetBundleDownloader.ErrorCode.NetworkError)
            {
                downloadPercent.text = "Network Error";
            }
            else
            {
                downloadPercent.text = "Unknown Error";
            }

            // Every code other than Success, including unlisted ones, opens the popup after its
            // text is set.
            if (errorCode != AssetBundleDownloader.ErrorCode.Success)
            {
                ShowErrorPopup();
            }
        }

        void LoadScene()
        {
            ModularTC6.StartChecking();

            Singleton<TCPAPI>.Instance.Send_MENU_MOVE_MAINSCENE();

            // Uses the StartupBundle and StartupScene the downloader holds after a successful
            // download.
            AssetBundleHolder.LoadScene(assetBundleDownloader.StartupBundle, assetBundleDownloader.StartupScene);

            ModularTC6.EndChecking();
        }

        public void OnClickCancel()
        {
            // Strips folder and extension to get the scene name "ModularClientLobby", which
            // SceneManager loads by name.
            string sceneName = Path.GetFileNameWithoutExtension("Assets/ModularAssets/ModularClient/Scenes/ModularClientLobby.unity");
            SceneManager.LoadScene(sceneName);
        }

        void ShowErrorPopup()
        {
            if (errorPopup == null)
            {
                return;
            }

            errorPopup.gameObject.SetActive(true);
        }

        void HideErrorPopup()
        {
            if (errorPopup == null)
            {
                return;
            }

            errorPopup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the progress texts first, restarts the download on the existing downloader, then
        /// hides the popup.
        /// </summary>
        public void OnRetry()
        {
            ResetSlider();

            if (assetBundleDownloader != null)
            {
                assetBundleDownloader.StartDownload(dataServerAddress, ProductList.UseStreamingAssets);
            }

            HideErrorPopup();
        }

        public void OnGotoLobby()
        {
            string sceneName = Path.GetFileNameWithoutExtension("Assets/ModularAssets/ModularClient/Scenes/ModularClientLobby.unity");
            SceneManager.LoadScene(sceneName);
        }

        void ResetSlider()
        {
            downloadSlider.value = 0.0f;
            downloadFilename.text = string.Empty;
            downloadTransferred.text = string.Empty;
            downloadBytesDeco.text = string.Empty;
            downloadPercent.text = "Trying to connect to server.";
        }

        /// <summary>
        /// These overloads take an EventHandler argument, ignore it and forward to the
        /// parameterless handlers.
        /// </summary>
        public void OnClickCancel(EventHandler eventHandler)
        {
            OnClickCancel();
        }

        public void OnGotoLobby(EventHandler eventHandler)
        {
            OnGotoLobby();
        }

        public void OnRetry(EventHandler eventHandler)
        {
            OnRetry();
        }
    }

}
