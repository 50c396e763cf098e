// Stand-in for the Unity engine: UnityWebRequest doing real transfers (http:// and https:// through
// HttpClient, which follows the process's HTTP proxy setting and accepts a server certificate that
// the system or Engine.TrustedRoots vouches for, and file:// from disk) while frames go on, and
// asset bundles in this stand-in's own text format: one "scene: <path>", "asset: <name>" or
// "bundle: <name>" line each. XR settings and device, set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal readonly List<string> scenes = new List<string>(), assets = new List<string>(), bundles = new List<string>();
        internal static AssetBundle Parse(string text)
        {
            var b = new AssetBundle();
            foreach (var raw in text.Split('\n'))
            {
                int i = raw.IndexOf(':');
                if (i < 0) continue;
                string key = raw.Substring(0, i).Trim(), value = raw.Substring(i + 1).Trim();
                if (key == "scene") b.scenes.Add(value);
                else if (key == "asset") b.assets.Add(value);
                else if (key == "bundle") b.bundles.Add(value);
            }
            return b;
        }
        public string[] GetAllScenePaths() => scenes.ToArray();
        public T LoadAsset<T>(string name) where T : Object
        {
            if (typeof(T) == typeof(AssetBundleManifest) && name == "AssetBundleManifest" && bundles.Count > 0)
                return (T)(Object)new AssetBundleManifest { name = name, bundles = bundles.ToArray() };
            if (!assets.Contains(name)) return null;
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }
        /// <summary>
        /// The argument is ignored in this stub, which only marks the bundle destroyed. Unity, when
        /// given true, also destroys the objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task task;
        long received, expected = -1;
        volatile bool done;
        internal Hash128 hash;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        internal string url, method;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        long responseCode;
        public string error { get; private set; }
        public bool isDone => done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);
        public float downloadProgress => done ? 1 : expected > 0 ? Math.Min(0.99f, (float)downloadedBytes / expected) : 0;

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Task.Run(Transfer);
            return new UnityWebRequestAsyncOperation { done = () => done };
        }

        async Task Transfer()
        {
            var buffer = new MemoryStream();
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !url.Contains("://"))
                {
                    string path = url.Contains("://") ? "/" + Uri.UnescapeDataString(url.Substring(7).TrimStart('/')) : url;
                    if (!File.Exists(path)) { Fail("Cannot connect to destination host", true); return; }
                    byte[] data = File.ReadAllBytes(path);
                    expected = data.Length;
                    buffer.Write(data, 0, data.Length);
                    Interlocked.Exchange(ref received, data.Length);
                    responseCode = 200;
                }
                else
                {
                    var msg = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null) msg.Content = new ByteArrayContent(uploadHandler.data);
                    foreach (var h in headers)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                        {
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    // picks up HttpClient.DefaultProxy as set now
                    using var client = new HttpClient(new SocketsHttpHandler { SslOptions = { RemoteCertificateValidationCallback = Trusted } });
                    using var response = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                    responseCode = (long)response.StatusCode;
                    expected = response.Content.Headers.ContentLength ?? -1;
                    using var stream = await response.Content.ReadAsStreamAsync();
                    var chunk = new byte[16384];
                    int n;
                    while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
                    {
                        buffer.Write(chunk, 0, n);
                        Interlocked.Add(ref received, n);
                    }
                    if (responseCode >= 400) { Fail("HTTP/1.1 " + responseCode + " " + response.ReasonPhrase, false); return; }
                }
                downloadHandler?.Receive(buffer.ToArray(), this);
                done = true;
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is OperationCanceledException)
            {
                Fail(e is OperationCanceledException ? "Request aborted" : "Cannot connect to destination host", true);
            }
            catch (Exception e) { Fail(e.Message, true); }
        }

        static bool Trusted(object sender, X509Certificate certificate, X509Chain systemChain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None) return true;
            if (errors != SslPolicyErrors.RemoteCertificateChainErrors || Engine.TrustedRoots.Count == 0) return false;
            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.CustomTrustStore.AddRange(Engine.TrustedRoots);
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(X509CertificateLoader.LoadCertificate(certificate.GetRawCertData()));
        }

        void Fail(string message, bool network)
        {
            error = message;
            isNetworkError = network; isHttpError = !network;
            downloadHandler?.Fail();
            done = true;
        }

        public void Dispose() { cancel.Cancel(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        volatile bool finished;
        public bool isDone => finished;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        internal virtual void Receive(byte[] data, UnityWebRequest request) { bytes = data; finished = true; }
        internal void Fail() => finished = true;
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { public DownloadHandlerBuffer() { } }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable argument is ignored in this stub. Unity uses it to keep the texture's
        /// pixels accessible to scripts.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture;
        internal override void Receive(byte[] data, UnityWebRequest request)
        {
            // Unlike Unity, which decodes the image, this stub decodes no pixels. It reads only
            // the width and height from a PNG or JPEG header, and any other data leaves texture
            // null.
            texture = ImageSize(data, out int w, out int h) ? new Texture2D(w, h) : null;
            base.Receive(data, request);
        }
        // Reads the size from a PNG's IHDR or a JPEG's SOF header.
        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            for (int i = 2; d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3) { h = d[i + 5] << 8 | d[i + 6]; w = d[i + 7] << 8 | d[i + 8]; return true; }
                i += 2 + len;
            }
            return false;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle bundle;
        internal override void Receive(byte[] data, UnityWebRequest request)
        {
            bundle = AssetBundle.Parse(Encoding.UTF8.GetString(data));
            bundle.name = Path.GetFileName(new Uri(request.url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(request.url).LocalPath : request.url);
            if (request.hash.isValid) Caching.Add(request.url, request.hash);
            base.Receive(data, request);
        }
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.bundle;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] data;
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public static class UnityWebRequestAssetBundle
    {
        /// <summary>
        /// The crc is ignored in both overloads of this stub, so a bundle with a mismatched
        /// checksum still loads. Unity checks a nonzero crc and fails the request when it does not
        /// match.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(), hash = hash };
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings { public static bool enabled { get; set; } }
    public static class XRDevice
    {
        /// <summary>The headset's model name, set by the host ("" when none).</summary>
        public static string model { get; set; } = "";
        public static readonly HashSet<Camera> untracked = new HashSet<Camera>();
        public static void DisableAutoXRCameraTracking(Camera camera, bool disabled)
        {
            if (disabled) untracked.Add(camera); else untracked.Remove(camera);
        }
    }
}
