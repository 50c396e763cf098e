/*
 * Tests the asset bundle download screen and the start of the pump product scene. OpenDownload
 * starts a run and waits for the TCPAPI connection. It then points DataParams.bundlesUrl either at
 * the run's HTTP server path for the product, or at the bare product name with
 * ProductList.UseStreamingAssets on when offline, and loads the download scene. Progress is read
 * from the screen's labels and slider. Each failure case breaks the server side differently: a
 * renamed AssetBundles file, a port with no server behind it, a listener that accepts but never
 * answers, or a manifest cut down to one line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ModularClient.Tests
{
    // D1-D3 through the download scene builder, and E1 the product scene's start.
    public class DownloadTests : IDisposable
    {
        ClientRun run;
        public void Dispose() => run?.Dispose();

        /// <summary>
        /// Looked up on every access, so it always finds the screen of whichever scene is loaded
        /// now.
        /// </summary>
        static ModularClientAssetDownload Screen => UnityEngine.Object.FindObjectOfType<ModularClientAssetDownload>();
        static string Percent => Screen.downloadPercent.text;
        static bool PopupShown => GameObject.Find("ErrorPopup") != null;

        void OpenDownload(string product = "Pump", bool offline = false)
        {
            run = new ClientRun(offline);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));
            ProductList.UseStreamingAssets = offline;
            DataParams.bundlesUrl = offline ? product : "http://127.0.0.1:" + run.Http.Port + "/files/products/" + product;
            Engine.LoadSceneNow(DownloadScene.Name);
        }

        [Fact]
        public void Downloads_each_bundle_showing_its_name_order_percent_and_size()
        {
            OpenDownload();
            var names = new List<string>();
            var percents = new List<string>();
            var sliders = new List<float>();
            // The predicate runs once per frame and records every state it passes through. This
            // catches short-lived texts such as "Trying to connect to server." and the 0 slider
            // value before the run ends at 100 %.
            Assert.True(Host.RunUntil(() =>
            {
                names.Add(Screen.downloadFilename.text);
                percents.Add(Percent);
                sliders.Add(Screen.downloadSlider.value);
                return Percent == "Download 100 %";
            }));
            Assert.Contains("pumpscene (1 of 2)", names);
            Assert.Contains("pumpassets (2 of 2)", names);
            Assert.Contains("Downloading 0 %", percents);
            Assert.Contains("Trying to connect to server.", percents);
            Assert.Contains(0f, sliders);
            Assert.Equal(1f, Screen.downloadSlider.value);
            // Once complete, the bytes label is empty and the slider is full.
            Assert.Equal("", Screen.downloadBytesDeco.text);
            Assert.NotNull(AssetBundleHolder.FindBundle("pumpassets"));
        }

        [Fact]
        public void After_success_the_server_hears_of_it_and_two_seconds_later_the_product_scene_is_built()
        {
            OpenDownload();
            Assert.True(Host.RunUntil(() => Percent == "Download 100 %"));
            // Completion is reported to the menu server with that exact text. The
            // move-to-main-scene event must not have come yet.
            Assert.True(Host.RunUntil(() => run.Got(HeadEvent.MENU_UPDATE, "모든 번들 다운 완료")));
            Assert.False(run.Got(HeadEvent.MENU_MOVE_MAINSCENE));
            // At 1.5 s the download scene is still active; the product scene and its event must
            // follow within the next few seconds.
            Host.Run(1.5f);
            Assert.Equal(DownloadScene.Name, Engine.ActiveScene);
            Assert.True(Host.RunUntil(() => Engine.ActiveScene == ProductScene.Pump, 5));
            Assert.True(Host.RunUntil(() => run.Got(HeadEvent.MENU_MOVE_MAINSCENE)));
        }

        [Fact]
        public void A_stopped_server_gives_Network_Error_and_a_retry_after_it_is_back_succeeds()
        {
            OpenDownload();
            var root = Path.Combine(run.Settings.DataDir, "files", "products", "Pump");
            // Renaming AssetBundles takes that file off the server's path, so the download fails.
            File.Move(Path.Combine(root, "AssetBundles"), Path.Combine(root, "AssetBundles.off"));
            Assert.True(Host.RunUntil(() => Percent == "Network Error"));
            Assert.True(PopupShown);

            File.Move(Path.Combine(root, "AssetBundles.off"), Path.Combine(root, "AssetBundles"));
            // Retry must hide the popup at once. Once the file is back under its name, the retry
            // must reach 100 %.
            ClientRun.Click("RetryButton");
            Assert.False(PopupShown);
            Assert.True(Host.RunUntil(() => Percent == "Download 100 %"));
        }

        [Fact]
        public void No_server_at_all_gives_Network_Error_and_lobby_and_cancel_go_back_to_the_lobby()
        {
            run = new ClientRun();
            // FreePort gives a port with nothing listening on it, so no server answers at all.
            DataParams.bundlesUrl = "http://127.0.0.1:" + Support.FreePort() + "/files/products/Pump";
            Engine.LoadSceneNow(DownloadScene.Name);
            Assert.True(Host.RunUntil(() => Percent == "Network Error"));
            ClientRun.Click("LobbyButton");
            Assert.Equal(LobbyScene.Name, Engine.ActiveScene);

            // The scene is loaded again and run for only 0.05 s, so Cancel is pressed before any
            // error shows; it must lead to the lobby as well.
            Engine.LoadSceneNow(DownloadScene.Name);
            Host.Run(0.05f);
            ClientRun.Click("CancelButton");
            Assert.Equal(LobbyScene.Name, Engine.ActiveScene);
        }


        [Fact]
        public void A_stalled_answer_gives_Timeout_Error()
        {
            // This listener on a free loopback port accepts one connection and never replies to
            // it. The accepted client is kept in held so the connection stays open until finally
            // closes it, and the catch covers an accept that ends when the listener stops.
            var stall = new TcpListener(IPAddress.Loopback, 0);
            stall.Start();
            var held = new List<TcpClient>();
            stall.BeginAcceptTcpClient(r => { try { held.Add(stall.EndAcceptTcpClient(r)); } catch { } }, null);
            try
            {
                run = new ClientRun();
                DataParams.bundlesUrl = "http://127.0.0.1:" + ((IPEndPoint)stall.LocalEndpoint).Port + "/files/products/Pump";
                Engine.LoadSceneNow(DownloadScene.Name);
                // One frame lets the downloader exist before its timeout is lowered to 1, well
                // under the 5 given to RunUntil.
                Engine.Step(Host.FrameSeconds);
                UnityEngine.Object.FindObjectOfType<AssetBundleDownloader>().requestTimeout = 1;
                Assert.True(Host.RunUntil(() => Percent == "Timeout Error", 5));
                Assert.True(PopupShown);
            }
            finally
            {
                stall.Stop();
                held.ForEach(c => c.Close());
            }
        }

        [Fact]
        public void Offline_mode_downloads_from_the_streaming_assets_folder()
        {
            OpenDownload("Gearbox", offline: true);
            Assert.True(Host.RunUntil(() => Percent == "Download 100 %"));
            Assert.NotNull(AssetBundleHolder.FindBundle("gearboxscene"));
        }

        [Fact]
        public void A_manifest_without_its_version_line_gives_Unknown_Error()
        {
            run = new ClientRun();
            // The manifest is overwritten with only a CRC line, so it no longer has its version
            // line.
            File.WriteAllText(Path.Combine(run.Settings.DataDir, "files", "products", "Pump", "pumpassets.manifest"), "CRC: 1\n");
            DataParams.bundlesUrl = "http://127.0.0.1:" + run.Http.Port + "/files/products/Pump";
            Engine.LoadSceneNow(DownloadScene.Name);
            Assert.True(Host.RunUntil(() => Percent == "Unknown Error"));
            Assert.True(PopupShown);
        }

        [Fact]
        public void The_product_scene_starts_paused_with_only_the_command_button_and_the_first_unit()
        {
            run = new ClientRun();
            Engine.LoadSceneNow(ProductScene.Pump);
            Host.Run(0.1f);
            var ui = UnityEngine.Object.FindObjectOfType<ModularGenericUI>();
            // A timeScale of 0 means the scene starts paused.
            Assert.Equal(0f, Time.timeScale);
            // Of all the command buttons, only CommandButton may be active.
            Assert.Equal(new[] { "CommandButton" }, ui.commandStates.Where(c => c.buttonUI.gameObject.activeSelf).Select(c => c.buttonUI.name));
            Assert.Equal("Pump cover", ui.textInfo.unitnameUI.text);
            // The slider counts the three units and starts at 0, and the first unit's name is
            // shown.
            Assert.Equal(3f, ui.textInfo.slider.maxValue);
            Assert.Equal(0f, ui.textInfo.slider.value);
            Assert.Equal("bgm", ClientRun.Audio.clip.name);
        }
    }
}
