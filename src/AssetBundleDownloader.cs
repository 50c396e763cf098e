/*
 * Downloads a set of asset bundles from a server folder or from StreamingAssets and stores each
 * loaded bundle in AssetBundleHolder, using three chained coroutine steps. StartDownload reads the
 * main AssetBundles manifest to learn the bundle names. DownloadSettings reads Setting.config for
 * the startup bundle, the startup scene and the expected sizes. DownloadAndCache fetches each
 * bundle's .manifest for its hash, then fetches the bundle itself through Unity's cache. Each step
 * starts the next only when it finishes without error, and the shared bundleInfo list carries
 * names and sizes between the steps. Every outcome, success or failure, ends in one onCompleted
 * call with an ErrorCode and detail text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections; 

namespace telnotia
{
    public class AssetBundleDownloader : MonoBehaviour
    {
        /// <summary>
        /// Filled from the first two lines of Setting.config in DownloadSettings. If that file
        /// lacks the expected keys, these keep their previous values, which are null on the first
        /// run.
        /// </summary>
        private string startupBundle = null;
        private string startupScene = null;

        public string StartupBundle => startupBundle;
        public string StartupScene => startupScene;

        /// <summary>
        /// The result passed to onCompleted. Success comes only from OnCompleted, after every
        /// bundle has loaded.
        /// </summary>
        public enum ErrorCode
        {
            Success,
            Unknown,
            NetworkError,
            Timeout,
        }

        /// <summary>
        /// One entry per bundle named in the main manifest. bundleSize stays 0 until
        /// DownloadSettings finds a matching size line.
        /// </summary>
        public class BundleInfo
        {
            public string bundleName;
            public System.UInt64 bundleSize;

            public BundleInfo(string name, System.UInt64 size)
            {
                bundleName = name;
                bundleSize = size;
            }
        }
        /// <summary>
        /// Shared by the three steps: StartDownload fills it, DownloadSettings sets the sizes, and
        /// DownloadAndCache walks it in order.
        /// </summary>
        private List<BundleInfo> bundleInfo = new List<BundleInfo>();

        /// <summary>
        /// Seconds a request may go without its download progress rising before it is abandoned
        /// with ErrorCode.Timeout. It limits stalls, not total download time.
        /// </summary>
        public int requestTimeout = 15;
        /// <summary>
        /// onStart receives the bundle name, a 1-based index, the total count and the expected
        /// size. onDownloading receives the bundle name, progress from 0 to 1, bytes received so
        /// far and the expected size.
        /// </summary>
        public System.Action<string, int, int, System.UInt64> onStart;
        public System.Action<string, float, System.UInt64, System.UInt64> onDownloading;
        public System.Action<ErrorCode, string> onCompleted;

        /// <summary>
        /// Entry point. It unloads bundles from any previous run and stops any chain still in
        /// progress before starting again, so one chain runs per component. With
        /// useStreamingAssets, the relative address becomes a file URL under the StreamingAssets
        /// folder.
        /// </summary>
        public void StartDownload(string remoteAddress, bool useStreamingAssets)
        {
            AssetBundleHolder.Clear();

            if (useStreamingAssets)
            {
                string shortAddress = "file:///" + Application.streamingAssetsPath + "/" + remoteAddress;
                StopAllCoroutines();
                this.StartCoroutine(StartDownload(shortAddress, "AssetBundles"));
            }
            else
            {
                StopAllCoroutines();
                this.StartCoroutine(StartDownload(remoteAddress, "AssetBundles"));
            }
        }

        /// <summary>
        /// Step1. Download mainbundle and prase bundleSize info.
        /// 
        /// </summary>
        /// <param name="url"> bundle server - url </param>
        /// <param name="bundleName"> "AssetBundles" </param>
        /// <returns></returns>
        IEnumerator StartDownload(string url, string bundleName)
        {
            // Wait for Caching system to be initialized, if necessary
            while (Caching.ready == false)
            {
                yield return null;
            }

            // For a base url U, the request goes to U/AssetBundles, and the same U is the base for
            // every later request.
            string mainBundle = url + "/" + bundleName; // AssetBundles
            Debug.Log("StartDownload> mainBundle : " + mainBundle);
            
            // A CRC of 0 skips the CRC check. Leaving the using block, including through yield
            // break, disposes the request.
            using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(mainBundle, 0))
            {
                www.SendWebRequest();

                float startTime = Time.realtimeSinceStartup;
                float prevProgress = 0;

                // Stall detection: startTime resets whenever progress rises. With requestTimeout
                // 15, a download whose progress stays at 0.4 for more than 15 seconds fails, while
                // a slow but steady one does not. Every request below uses the same loop shape.
                while (!www.isDone)
                {
                    yield return null;

                    // Clamps any negative progress value to 0, so the comparison with prevProgress
                    // starts from 0.
                    float currentProgress = Mathf.Max(0, www.downloadProgress);
                    {
                        if (currentProgress > prevProgress)
                        {
                            startTime = Time.realtimeSinceStartup;
                        }

                        prevProgress = currentProgress;
                    }

                    if (Time.realtimeSinceStartup - startTime > requestTimeout)
                    {
                        OnError(ErrorCode.Timeout, www.error);
                        yield break;
                    }
                }

                // check errors
                if (!string.IsNullOrEmpty(www.error))
                {
                    OnError(ErrorCode.NetworkError, www.error);
                    yield break;
                }

                // The main bundle holds the AssetBundleManifest object, which lists every other
                // bundle.
                AssetBundle assetBundle = DownloadHandlerAssetBundle.GetContent(www);
                if (assetBundle == null)
                {
                    OnError(ErrorCode.Unknown, string.Format("assetBundle({0}) == null", bundleName));
                    yield break;
                }

                AssetBundleManifest manifest = assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                if (manifest == null)
                {
                    OnError(ErrorCode.Unknown, string.Format("manifest<{0}> == null", url + "/" + bundleName));
                    yield break;
                }

                // Names are taken in the manifest's order, and each size starts at 0 until step 2
                // fills it.
                bundleInfo.Clear();
                string[] list = manifest.GetAllAssetBundles();
                foreach (string assetBundleName in list)
                {
                    bundleInfo.Add(new BundleInfo(assetBundleName, 0));
                }
                // memory fairing control
                assetBundle.Unload(true);
            }
            // Reached only when every check above passed. Setting.config is fetched from the same
            // base URL.
            StartCoroutine(DownloadSettings(url, "Setting.config"));
        }

        /// <summary>
        /// Step2. Download the setting file and parse startup info and bundle sizes.
        /// 
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        IEnumerator DownloadSettings(string url, string filename)
        {
            // Expected layout, one entry per line: 'StartupBundle: name', 'StartupScene: name',
            // 'BundleSizeCount: n', then n lines of 'bundleName: bytes'.
            using (var request = UnityWebRequest.Get(url + "/" + filename))
            {
                request.SendWebRequest();
                float startTime = Time.realtimeSinceStartup;
                float prevProgress = 0;

                while (!request.isDone)
                {                    
                    yield return null;

                    float currentProgress = Mathf.Max(0, request.downloadProgress);
                    if (currentProgress > prevProgress)
                    {
                        startTime = Time.realtimeSinceStartup;
                    }
                    prevProgress = currentProgress;

                    if (Time.realtimeSinceStartup - startTime > requestTimeout)
                    {
                        OnError(ErrorCode.Timeout, request.error);
                        yield break;
                    }
                }

                // check errors
                if (!string.IsNullOrEmpty(request.error))
                {
                    OnError(ErrorCode.NetworkError, request.error);
                    yield break;
                }
                else
                {
                    // If any of the three keys is missing, the file is ignored: the startup fields
                    // keep their values, sizes stay 0, and the chain still continues to step 3.
                    if (request.downloadHandler.text.Contains("StartupBundle") &&
                        request.downloadHandler.text.Contains("StartupScene") &&
                        request.downloadHandler.text.Contains("BundleSizeCount"))
                    {
                        // Lines are found by position, not by key. From each line only the text
                        // after the first colon is kept, trimmed.
                        var line = request.downloadHandler.text.Split("\n".ToCharArray())[0];
                        startupBundle = line.Split(':')[1].Trim();
                        line = request.downloadHandler.text.Split("\n".ToCharArray())[1];
                        startupScene = line.Split(':')[1].Trim();
                        line = request.downloadHandler.text.Split("\n".ToCharArray())[2];
                        int count = int.Parse(line.Split(':')[1].Trim());

                        for (int i = 0; i < count; ++i)
                        {
                            line = request.downloadHandler.text.Split("\n".ToCharArray())[i + 3];

                            foreach (var bundle in bundleInfo)
                            {
                                if (bundle.bundleName.Equals(line.Split(':')[0].Trim()))
                                {
                                    bundle.bundleSize = ulong.Parse(line.Split(':')[1].Trim());
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Step 3 runs after any successful response, whether or not sizes were found.
            StartCoroutine(DownloadAndCache(url));
        }

        /// <summary>
        /// Step3. Get assetbundle files and it's manifest file from bundleList.
        /// 
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        IEnumerator DownloadAndCache(string url)
        {
            // downloadCount rises before the callback, so onStart reports 1 of N for the first
            // bundle.
            int downloadCount = 0;
            int downloadTotal = bundleInfo.Count;

            foreach (var bundle in bundleInfo)
            {
                downloadCount += 1;
                onStart?.Invoke(bundle.bundleName, downloadCount, downloadTotal, bundle.bundleSize);

                // The hash stays default only if the manifest step fails, and every such path
                // leaves the coroutine before the bundle request.
                Hash128 hash = default(Hash128);
                // Each bundle's text .manifest is fetched first, to get the hash used as the cache
                // version key.
                using (UnityWebRequest www = UnityWebRequest.Get(url + "/" + bundle.bundleName + ".manifest"))
                {
                    www.SendWebRequest();

                    float startTime = Time.realtimeSinceStartup;
                    float prevProgress = 0;

                    while (!www.isDone)
                    {
                        yield return null;

                        float currentProgress = Mathf.Max(0, www.downloadProgress);
                        if (currentProgress > prevProgress)
                        {
                            startTime = Time.realtimeSinceStartup;
                        }
                        prevProgress = currentProgress;

                        if (Time.realtimeSinceStartup - startTime > requestTimeout)
                        {
                            OnError(ErrorCode.Timeout, www.error);
                            yield break;
                        }
                    }

                    // check errors
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        OnError(ErrorCode.NetworkError, www.error);
                        yield break;
                    }
                    else
                    {
                        bool shouldCleanCache = false;
                        if (www.downloadHandler.text.Contains("ManifestFileVersion"))
                        {
                            // Takes the sixth line of the manifest text and parses the part after
                            // its colon as the hash.
                            hash = Hash128.Parse(www.downloadHandler.text.Split("\n".ToCharArray())[5].Split(':')[1].Trim());
                            if (hash.isValid)
                            {
                                // If a valid hash is already cached for this URL, the bundle
                                // request below is served from the cache. Otherwise, older cached
                                // versions are cleared first.
                                if (!Caching.IsVersionCached(url + "/" + bundle.bundleName, hash))
                                {
                                    shouldCleanCache = true;
                                }
                            }
                            else
                            {
                                shouldCleanCache = true;
                                OnError(ErrorCode.Unknown, string.Format("Bundle({0})> Invalid hash: {1}", bundle.bundleName, hash.ToString()));
                                yield break;
                            }
                        }
                        else
                        {
                            shouldCleanCache = true;
                            string err = string.Format("Bundle({0})> Manifest doesn't contain string 'ManifestFileVersion': {1}", bundle.bundleName, url + "/" + bundle.bundleName + ".manifest");
                            OnError(ErrorCode.Unknown, err);
                            yield break;
                        }

                        // Clearing is keyed by bundle name only. A failed clear is logged, and the
                        // download still goes ahead.
                        if (shouldCleanCache)
                        {
                            if (!Caching.ClearAllCachedVersions(bundle.bundleName))
                            {
                                Debug.Log("Unable to clear cache! - bundle: " + bundle.bundleName);
                            }
                        }
                    }
                }

                // Download Assetbundle-file.
                using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(url + "/" + bundle.bundleName, hash, 0))
                {
                    // Passing the hash lets Unity's cache return a stored copy or store the new
                    // download under that version.
                    www.SendWebRequest();

                    float startTime = Time.realtimeSinceStartup;
                    float prevProgress = 0;

                    while (!www.isDone)
                    {
                        yield return null;

                        float currentProgress = Mathf.Max(0, www.downloadProgress);
                        {
                            if (currentProgress > prevProgress)
                            {
                                startTime = Time.realtimeSinceStartup;
                            }

                            prevProgress = currentProgress;
                        }

                        // Called every frame while the request runs, with the raw progress value.
                        // The expected size is the Setting.config figure, or 0 when absent.
                        onDownloading?.Invoke(bundle.bundleName, www.downloadProgress, www.downloadedBytes, bundle.bundleSize);   

                        if (Time.realtimeSinceStartup - startTime > requestTimeout)
                        {
                            OnError(ErrorCode.Timeout, www.error);
                            yield break;
                        }
                    }

                    // check errors
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        OnError(ErrorCode.NetworkError, www.error);
                        yield break;
                    }
                    else
                    {
                        // One last report after completion, so listeners see the final progress
                        // and byte count.
                        onDownloading?.Invoke(bundle.bundleName, www.downloadProgress, www.downloadedBytes, bundle.bundleSize);

                        var assetBundle = DownloadHandlerAssetBundle.GetContent(www);
                        // Stored under the manifest's bundle name, which is the key
                        // AssetBundleHolder.FindBundle expects.
                        AssetBundleHolder.SetBundle(bundle.bundleName, assetBundle);
                    }
                }
            }

            // Reached only when every bundle in bundleInfo has loaded. An empty list completes at
            // once with Success.
            OnCompleted();
        }

        /// <summary>
        /// Errors and success share one path, so listeners learn the outcome only from the
        /// ErrorCode passed to onCompleted.
        /// </summary>
        private void OnError(ErrorCode errorCode, string detail)
        {
            CleanupAndNotifyCompleted(errorCode, detail);
        }

        private void OnCompleted()
        {
            CleanupAndNotifyCompleted(ErrorCode.Success, "");
        }

        private void CleanupAndNotifyCompleted(ErrorCode errorCode, string detail = "")
        {
            // Unloads assets that are no longer referenced before the listener callback runs.
            Resources.UnloadUnusedAssets();
            onCompleted?.Invoke(errorCode, detail);
        }

        /// <summary>
        /// Stops any running download chain, so no callback fires after the component is gone.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
            Resources.UnloadUnusedAssets(); 
        }
    }

}
