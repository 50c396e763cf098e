/*
 * Drives the lobby scene after a scripted login and checks product selection, highlight colours,
 * detail sprites, sounds, scene changes and the events the menu server receives. LogIn starts a
 * ClientRun, waits for the menu link, types the account, clicks LoginButton and waits until the
 * lobby is the active scene. Each test then clicks or hovers objects by name. The relay and
 * language-pack tests skip the login and build their own small scenes through Support.Scene. run
 * is disposed after every test; the null-conditional call covers tests that never log in.
 */
using System;
using System.Linq;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ModularClient.Tests
{
    // C1-C5, J1, J3-J5, through the lobby scene builder after a login against the stand-ins.
    public class LobbyTests : IDisposable
    {
        ClientRun run;
        public void Dispose() => run?.Dispose();

        /// <summary>
        /// offline selects ClientRun's mode; the offline test expects the product list to come from
        /// local folders.
        /// </summary>
        void LogIn(bool offline = false)
        {
            run = new ClientRun(offline);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));
            Commands.Execute("type IdInput trainee", System.IO.TextWriter.Null);
            Commands.Execute("type PasswordInput train123", System.IO.TextWriter.Null);
            ClientRun.Click("LoginButton");
            Assert.True(Host.RunUntil(() => Engine.ActiveScene == LobbyScene.Name));
            // Runs the lobby for 0.1 s more before the test inspects it.
            Host.Run(0.1f);
        }

        /// <summary>
        /// Searched anew on each access. The tests expect the returned order to match the product
        /// list order.
        /// </summary>
        static ProductElement[] Elements => UnityEngine.Object.FindObjectsOfType<ProductElement>();
        static Image Detail => GameObject.Find("ProductDetail").GetComponent<Image>();
        /// <summary>
        /// Compared exactly against an Image colour, so all four components must match as floats.
        /// </summary>
        static readonly Color Highlight = new Color(0.184f, 0.729f, 0.984f, 1f);

        [Fact]
        public void Products_are_listed_in_order_with_the_first_selected_and_reported()
        {
            LogIn();
            Assert.Equal(new[] { "Pump", "Gearbox" }, Elements.Select(e => e.ProductName));
            Assert.Same(Elements[0], ProductElement.selectedElement);
            // The detail sprite's width tells the products apart: the thumbnails are 64 px for
            // Pump and 80 px for Gearbox, as the login test shows.
            Assert.Equal(64, Detail.sprite.rect.width);
            // RunUntil keeps stepping until the menu server has a MENU_SELECT_DATA with body
            // "Pump", so the report may arrive frames after the selection.
            Assert.True(Host.RunUntil(() => run.Got(HeadEvent.MENU_SELECT_DATA, "Pump")));
            Assert.Equal("intro", ClientRun.Audio.clip.name);
        }

        [Fact]
        public void Picking_the_second_product_highlights_it_restores_the_first_and_reports_it()
        {
            LogIn();
            var first = Elements[0];
            // The colour an element goes back to when another is picked.
            Color normal = new Color(0.2f, 0.2f, 0.2f, 1f);
            ClientRun.Click("Gearbox");

            Assert.Same(Elements[1], ProductElement.selectedElement);
            Assert.Equal(Highlight, Elements[1].GetComponent<Image>().color);
            Assert.Equal(normal, first.GetComponent<Image>().color);
            Assert.Equal(80, Detail.sprite.rect.width);
            // Effects lists the names of the one-shot sounds played.
            Assert.Contains("click", ClientRun.Effects);
            Assert.True(Host.RunUntil(() => run.Got(HeadEvent.MENU_SELECT_DATA, "Gearbox")));
        }

        [Fact]
        public void Start_download_hands_the_product_folder_on_stops_the_music_and_asks_for_the_download_scene()
        {
            LogIn();
            ClientRun.Click("Gearbox");
            ClientRun.Click("StartButton");
            // bundlesUrl is static and read by the next scene. Online it ends with the product's
            // folder path on the server.
            Assert.EndsWith("/files/products/Gearbox", DataParams.bundlesUrl);
            // Stopping the music waits for a sounding one-shot such as the click. The assertion
            // fails only if the background still plays while no one-shot is queued.
            Assert.False(SoundManager.Instance.IsBackgroundPlaying() && ClientRun.Audio.oneShots.Count == 0);
            Assert.Equal(DownloadScene.Name, Engine.ActiveScene);
        }

        [Fact]
        public void Offline_start_download_hands_the_product_name_on()
        {
            LogIn(offline: true);
            // Offline the order differs from online, and bundlesUrl below is just the product
            // name.
            Assert.Equal(new[] { "Gearbox", "Pump" }, Elements.Select(e => e.ProductName)); // the local folders
            ClientRun.Click("Pump");
            ClientRun.Click("StartButton");
            Assert.Equal("Pump", DataParams.bundlesUrl);
        }

        [Fact]
        public void Exit_asks_first_ok_disables_the_ui_and_quits_after_the_wait_cancel_hides_the_popup()
        {
            LogIn();
            var popup = GameObject.Find("ExitCanvas");
            Assert.Null(popup);
            // The exit popup exists only after ExitButton is clicked, and CancelButton removes it
            // again.
            ClientRun.Click("ExitButton");
            Assert.NotNull(GameObject.Find("ExitCanvas"));
            ClientRun.Click("CancelButton");
            Assert.Null(GameObject.Find("ExitCanvas"));

            ClientRun.Click("ExitButton");
            ClientRun.Click("OkButton");
            // After OK the start and cancel controls are disabled but quitting is not immediate;
            // RunUntil allows up to 4 s for it.
            Assert.False(GameObject.Find("StartButton").GetComponent<PointerEvent>().enabled);
            Assert.False(GameObject.Find("CancelButton").GetComponent<Button>().enabled);
            Assert.False(Engine.QuitRequested);
            ClientRun.Click("StartButton"); // disabled: nothing happens
            Assert.Equal(LobbyScene.Name, Engine.ActiveScene);
            Assert.True(Host.RunUntil(() => Engine.QuitRequested, 4));
        }

        [Fact]
        public void Hover_plays_its_sound_scales_the_button_and_shows_its_label_exit_restores_them()
        {
            LogIn();
            var start = GameObject.Find("StartButton");
            var e = new UnityEngine.EventSystems.PointerEventData(null);
            // The pointer events are sent straight to the button with ExecuteEvents, using a
            // PointerEventData built without an EventSystem.
            UnityEngine.EventSystems.ExecuteEvents.Execute(start, e, UnityEngine.EventSystems.ExecuteEvents.pointerEnterHandler);
            Assert.Contains("hover", ClientRun.Effects);
            // Compared to three decimal places because the scale is a float.
            Assert.Equal(1.1f, start.transform.localScale.x, 3);
            var label = start.GetComponent<ChangeTextLanguage>().textUI;
            Assert.Equal("Start training", label.text);
            Assert.True(label.gameObject.activeSelf);

            UnityEngine.EventSystems.ExecuteEvents.Execute(start, e, UnityEngine.EventSystems.ExecuteEvents.pointerExitHandler);
            Assert.Equal(1f, start.transform.localScale.x, 3);
            Assert.False(label.gameObject.activeSelf);
        }

        /// <summary>
        /// Of the two OnPicked overloads the parameterless one throws, so the relay test fails if
        /// the relay calls it instead of the overload that takes an EventHandler.
        /// </summary>
        public class Target : MonoBehaviour
        {
            public telnotia.EventHandler got;
            public void OnPicked(telnotia.EventHandler handler) => got = handler;
            public void OnPicked() => throw new InvalidOperationException("the relay calls the EventHandler overload");
        }

        [Fact]
        public void A_relay_calls_the_named_handler_with_itself_and_skips_unknown_names()
        {
            // The second relay names a method that Target lacks, so building the scene also shows
            // that an unknown name does not throw.
            Support.NewRun();
            Target target = null;
            PointerEvent relay = null;
            Support.Scene("Relay", () =>
            {
                var go = SceneKit.Ui("Control");
                target = go.AddComponent<Target>();
                relay = SceneKit.Relay(go, "onPointerDown", target, "OnPicked");
                SceneKit.Relay(go, "onPointerDown", target, "NoSuchHandler");
            });
            // One frame lets the scene's components start before the relay is invoked directly.
            Engine.Step(Host.FrameSeconds);
            var e = new UnityEngine.EventSystems.PointerEventData(null);
            relay.OnPointerDown(e);
            // The relay passes itself as the handler argument and keeps the event data in
            // pointData.
            Assert.Same(relay, target.got);
            Assert.Same(e, relay.pointData);
        }

        [Fact]
        public void Language_pack_reads_quoted_fields_stops_at_a_malformed_line_and_falls_back()
        {
            // Each call starts a new run and builds a LanguagePack with use on, reading the given
            // CSV text.
            LanguagePack Pack(string csv)
            {
                Support.NewRun();
                LanguagePack pack = null;
                Support.Scene("Lang", () =>
                {
                    pack = new GameObject("LanguagePack").AddComponent<LanguagePack>();
                    pack.use = true;
                    pack.csvAsset = new TextAsset(csv) { name = "csv" };
                });
                return pack;
            }

            // Covers a quoted field that contains a comma, and both CRLF and LF line ends.
            var ok = Pack("ID_EXIT,\"Exit, and save\"\r\nID_PLAY,Play\n");
            Assert.Equal("Exit, and save", ok.GetText("ID_EXIT"));
            Assert.Equal("Play", ok.Get("ID_PLAY"));
            // For an unknown key GetText returns the key itself and Get returns an empty string.
            Assert.Equal("ID_MISSING", ok.GetText("ID_MISSING"));
            Assert.Equal("", ok.Get("ID_MISSING"));

            // The middle line has no comma, so parsing stops there and ID_B, which comes after it,
            // is never loaded.
            var broken = Pack("ID_A,First\nno separator here\nID_B,Second\n");
            Assert.Equal("First", broken.Get("ID_A"));
            Assert.Equal("", broken.Get("ID_B"));
        }
    }
}
