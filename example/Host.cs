// Plays Unity's part: points the engine stand-in at this machine (paths, HTTP proxy), registers a
// builder for each scene the code loads, loads the first scene and runs frames in real time.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace ModularClient.Example
{
    public class HostSettings
    {
        public int MenuPort;
        public int HttpPort;
        public bool Offline;
        /// <summary>The headset model the VR runtime reports ("" when none is connected).</summary>
        public string VrModel = "";
        /// <summary>The product scene's FPSDisplay.showFramerate, as set in its inspector.</summary>
        public bool ShowFramerate;
        /// <summary>The product scenes' CameraCommon.useFreeCamera, as set in their inspector.</summary>
        public bool FreeCamera;
        /// <summary>The login scene's LogControl.useLog.</summary>
        public bool UseLog = true;
        /// <summary>The folder the program runs from: the account file and PlayerPrefs go here.</summary>
        public string Home = Path.Combine(Path.GetTempPath(), "ModularClient");
        /// <summary>The authority that issues the stand-in HTTP server's TLS certificates, trusted as this machine's own.</summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate2 TrustedRoot;
        /// <summary>The stand-in servers' data folder.</summary>
        public string DataDir = Path.Combine(AppContext.BaseDirectory, "data");
    }

    public static class Host
    {
        public const float FrameSeconds = 1f / 60;

        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double lastFrame;

        /// <summary>Sets up the engine for a new run and loads the login scene.</summary>
        public static void Start(HostSettings settings)
        {
            Engine.Reset();
            lastFrame = clock.Elapsed.TotalSeconds;
            Application.dataPath = Path.Combine(settings.Home, "ModularClient_Data");
            Application.persistentDataPath = Path.Combine(settings.Home, "persistent");
            Application.streamingAssetsPath = Path.Combine(settings.DataDir, "files", "products");
            Directory.CreateDirectory(Application.dataPath);
            PlayerPrefs.Reload();
            UnityEngine.XR.XRDevice.model = settings.VrModel;
            UnityEngine.XR.XRSettings.enabled = settings.VrModel != ""; // the VR runtime starts when a headset is there
            // NetworkAPI's base URL stays as written: its requests reach the stand-in through this proxy,
            // over TLS with a certificate from the stand-in's authority, which this machine trusts.
            Engine.TrustedRoots.Clear();
            if (settings.TrustedRoot != null) Engine.TrustedRoots.Add(settings.TrustedRoot);
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + settings.HttpPort) { BypassProxyOnLocal = true, BypassList = new[] { @"127\.0\.0\.1", "localhost" } };

            Engine.RegisterScene(LoginScene.Name, () => LoginScene.Build(settings));
            Engine.RegisterScene(LobbyScene.Name, () => LobbyScene.Build(settings));
            Engine.RegisterScene(DownloadScene.Name, () => DownloadScene.Build(settings));
            Engine.RegisterScene(ProductScene.Pump, () => ProductScene.Build(settings));
            Engine.RegisterScene(GearboxScene.Name, () => GearboxScene.Build(settings));
            Engine.LoadSceneNow(LoginScene.Name);
        }

        /// <summary>Runs one frame, handed the real time since the previous one (at most 1/3 s, as Unity's Time.maximumDeltaTime).</summary>
        static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)Math.Min(now - lastFrame, 1.0 / 3));
            lastFrame = now;
        }

        /// <summary>Runs frames for the given real time, or until Application.Quit.</summary>
        public static void Run(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                Frame();
                Thread.Sleep((int)(FrameSeconds * 1000));
            } while (clock.Elapsed.TotalSeconds < end && !Engine.QuitRequested);
        }

        /// <summary>Runs frames until the condition holds; false if it didn't within the time.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > maxSeconds || Engine.QuitRequested) return false;
                Engine.Step(FrameSeconds);
                Thread.Sleep((int)(FrameSeconds * 1000));
            }
            return true;
        }
    }
}
