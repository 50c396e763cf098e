// Static class for holding assetbundle instance from downloader.
using UnityEngine;
using System.IO;

namespace telnotia
{
    using System.Collections.Generic;

    public static class AssetBundleHolder
    {
        /// <summary>
        /// Keyed by bundle name as given by the main manifest. AssetBundleDownloader fills it and
        /// empties it at the start of each download.
        /// </summary>
        private static Dictionary<string, AssetBundle> dicAssetBundle = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Unloads every stored bundle with true, so assets already loaded from them are destroyed
        /// too, then forgets all entries.
        /// </summary>
        public static void Clear()
        {
            foreach (var st in  dicAssetBundle)
            {
                st.Value.Unload(true);
            }
            dicAssetBundle.Clear();
        }

        public static AssetBundle FindBundle(string bundleName)
        {
            AssetBundle bundle;

            if (dicAssetBundle.TryGetValue(bundleName, out bundle))
            {
                return bundle;
            }
            return null;
        }
        
        /// <summary>
        /// Replaces any existing entry without unloading the bundle it held.
        /// </summary>
        public static void SetBundle(string bundleName, AssetBundle bundle)
        {
            dicAssetBundle[bundleName] = bundle;
        }

        /// <summary>
        /// Returns null and logs when the bundle is not stored. Otherwise it returns the bundle's
        /// own LoadAsset result, which may also be null.
        /// </summary>
        public static T LoadAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
        {
            var bundle = FindBundle(bundleName);
            if( bundle != null)
            {
                return bundle.LoadAsset<T>(assetName);
            }

            Debug.LogFormat("AssetBundleHolder.LoadAsset> Not found - bundle({0}), asset({1})", bundleName, assetName);

            return default(T);
        }

        /// <summary>
        /// assetName must equal a full scene path from the bundle; for example,
        /// Assets/Scenes/Main.unity loads the scene named Main. Returns false and logs if the
        /// bundle or the path is not found.
        /// </summary>
        public static bool LoadScene(string bundleName, string assetName)
        {
            var bundle = FindBundle(bundleName);
            if(bundle != null)
            {
                var scenes = bundle.GetAllScenePaths();
                
                for (int i=0; i< scenes.Length; ++i)
                {
                    if(assetName.Equals(scenes[i]))
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadScene(Path.GetFileNameWithoutExtension(scenes[i]));
                        return true;
                    }
                }
            }

            Debug.LogFormat("AssetBundleHolder.LoadScene> Not found - bundle({0}), asset({1})", bundleName, assetName);

            return false;
        }
    }
}
