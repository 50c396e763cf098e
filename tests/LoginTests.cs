/*
 * Runs the login scene through ClientRun and checks remembered accounts, tab focus, online and
 * offline login, error notices, quitting, and SoundManager's rules. Fields are filled with the
 * Commands "type" command and controls pressed with ClientRun.Click. Host.RunUntil then steps
 * frames until its condition holds or its time limit passes, and the test asserts its result.
 * Startup is looked up again on each access because run.Start and Host.Start restart the client,
 * after which earlier references may point at replaced objects. run is disposed after each test.
 */
using System;
using System.Linq;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace ModularClient.Tests
{
    // A1-A7 and the sound manager's rules (J2), through the example's login scene.
    public class LoginTests : IDisposable
    {
        ClientRun run;
        public void Dispose() => run?.Dispose();

        static ModularClientStartup Startup => UnityEngine.Object.FindObjectOfType<ModularClientStartup>();

        /// <summary>
        /// The command's output is discarded into TextWriter.Null.
        /// </summary>
        static void Type(string field, string text) => Commands.Execute("type " + field + " " + text, System.IO.TextWriter.Null);

        [Fact]
        public void A_remembered_account_is_restored_at_the_next_start_and_cleared_when_remember_is_off()
        {
            // This runs offline so the login needs no server check. Remember and UseVR are
            // switched on before the login that saves them.
            run = new ClientRun(offline: true);
            Type("IdInput", "trainee");
            Type("PasswordInput", "train123");
            ClientRun.Click("RememberToggle");
            ClientRun.Click("UseVRToggle");
            ClientRun.Click("LoginButton");

            // run.Start restarts the client on the same data, so the restored fields show what the
            // previous login stored.
            run.Start();
            Assert.Equal("trainee", Startup.userIdInput.text);
            Assert.Equal("train123", Startup.passwordInput.text);
            Assert.True(Startup.rememberToggle.isOn);
            Assert.True(Startup.useVRDevice.isOn);

            // With Remember switched off, logging in again must clear the saved id and password by
            // the next start.
            ClientRun.Click("RememberToggle");
            ClientRun.Click("LoginButton");
            run.Start();
            Assert.Equal("", Startup.userIdInput.text);
            Assert.Equal("", Startup.passwordInput.text);
            Assert.False(Startup.rememberToggle.isOn);
        }

        [Fact]
        public void Tab_moves_focus_from_id_to_password_to_the_login_button()
        {
            run = new ClientRun();
            // Focus starts in the id field.
            Assert.True(Startup.userIdInput.isFocused);
            Commands.Key(KeyCode.Tab);
            Assert.True(Startup.passwordInput.isFocused);
            Commands.Key(KeyCode.Tab);
            Assert.False(Startup.passwordInput.isFocused);
            // The second Tab leaves the input fields and selects the login button through the
            // EventSystem.
            Assert.Equal("LoginButton", EventSystem.current.currentSelectedGameObject.name);
        }

        [Fact]
        public void Login_lists_the_finished_products_with_their_thumbnails_and_asks_for_the_lobby()
        {
            run = new ClientRun();
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));
            Type("IdInput", "trainee");
            Type("PasswordInput", "train123");
            ClientRun.Click("LoginButton");

            Assert.True(Host.RunUntil(() => Engine.ActiveScene == LobbyScene.Name));
            // ProductInfos is a static list filled during login, in Pump then Gearbox order.
            var products = ProductList.ProductInfos;
            Assert.Equal(new[] { "Pump", "Gearbox" }, products.Select(p => p.Desc));
            // The thumbnails are 64 and 80 px wide, the widths the lobby tests use to tell the
            // products apart.
            Assert.Equal(new[] { 64, 80 }, products.Select(p => p.Texture.width));
            Assert.EndsWith("/files/thumbs/gearbox.png", products[1].RemoteImageUrl);
            Assert.EndsWith("/files/products/Pump", products[0].RemoteBundlesUrl);
            // Waits for this MENU_UPDATE report; after that the login and contents-list reports
            // are checked without waiting.
            Assert.True(Host.RunUntil(() => run.Got(HeadEvent.MENU_UPDATE, "Contents 대표 이미지 다운로드 완료")));
            Assert.True(run.Got(HeadEvent.MENU_LOGIN, "trainee"));
            Assert.True(run.Got(HeadEvent.MENU_UPDATE, "Request Contents List"));
            // Each HttpLog line gives the scheme, method, path and status.
            Assert.Contains("https: POST /api/Login -> 200", run.HttpLog.ToString()); // the password and token go over TLS
            Assert.Contains("https: POST /api/resource/ContentsList -> 200", run.HttpLog.ToString());
        }

        [Fact]
        public void A_product_whose_thumbnail_cannot_be_fetched_is_left_out_of_the_lobby()
        {
            run = new ClientRun();
            // Deleting Gearbox's thumbnail from this run's data makes fetching it fail, so only
            // Pump reaches the lobby.
            System.IO.File.Delete(System.IO.Path.Combine(run.Settings.DataDir, "files", "thumbs", "gearbox.png"));
            Type("IdInput", "trainee");
            Type("PasswordInput", "train123");
            ClientRun.Click("LoginButton");
            Assert.True(Host.RunUntil(() => Engine.ActiveScene == LobbyScene.Name));
            Assert.Equal(new[] { "Pump" }, ProductList.ProductInfos.Select(p => p.Desc));
        }

        [Fact]
        public void Offline_login_goes_straight_to_the_lobby_and_tells_the_menu_server()
        {
            run = new ClientRun(offline: true);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));
            ClientRun.Click("LoginButton"); // no id or password needed offline
            Assert.True(Host.RunUntil(() => Engine.ActiveScene == LobbyScene.Name));
            // Offline login sends MENU_MOVE_MENUSCENE but no MENU_LOGIN.
            Assert.True(Host.RunUntil(() => run.Got(HeadEvent.MENU_MOVE_MENUSCENE)));
            Assert.False(run.Got(HeadEvent.MENU_LOGIN));
        }

        [Fact]
        public void An_empty_field_and_a_wrong_password_give_their_messages_the_second_with_the_alarm()
        {
            run = new ClientRun();
            Type("IdInput", "trainee");
            ClientRun.Click("LoginButton");
            // With the password empty the check is local: the notice appears at once and no alarm
            // sounds.
            Assert.Equal("Please enter your ID or Password.", Startup.notice.text);
            Assert.DoesNotContain("alarm", ClientRun.Effects);

            Type("PasswordInput", "wrong");
            ClientRun.Click("LoginButton");
            // A wrong password needs a server answer, so the notice is awaited. The alarm sounds
            // and the login scene stays active.
            Assert.True(Host.RunUntil(() => Startup.notice.text.StartsWith("Login failed!")));
            Assert.Contains("alarm", ClientRun.Effects);
            Assert.Equal(LoginScene.Name, Engine.ActiveScene);
        }

        [Fact]
        public void No_click_sound_in_the_first_frame_one_after()
        {
            run = new ClientRun(offline: true);
            ClientRun.Click("RememberToggle");
            ClientRun.Click("LoginButton"); // saves "remember" on
            // NewRun and Host.Start restart the client on the same settings without ClientRun's
            // constructor, so the first frame can be stepped here by hand.
            Support.NewRun();
            Host.Start(run.Settings);
            Engine.Step(Host.FrameSeconds); // Start restores the toggle: no click in this first frame
            Assert.True(Startup.rememberToggle.isOn);
            Assert.DoesNotContain("click", ClientRun.Effects);

            // After that first frame, a toggle plays click, hovering plays hover and clicking the
            // id field plays ruler_snap.
            ClientRun.Click("UseVRToggle");
            Assert.Contains("click", ClientRun.Effects);
            Commands.Hover(ClientRun.Find("ExitButton"));
            Assert.Contains("hover", ClientRun.Effects);
            ClientRun.Click("IdInput");
            Assert.Contains("ruler_snap", ClientRun.Effects);
        }

        [Fact]
        public void Quit_ends_the_loop_once_the_sound_has_stopped()
        {
            run = new ClientRun();
            // The intro music plays from the start.
            Assert.True(ClientRun.Audio.isPlaying); // intro music
            ClientRun.Click("ExitButton");
            Assert.False(Engine.QuitRequested); // the click (0.3 s) still sounds
            Assert.Contains("click", ClientRun.Effects);
            // Up to 5 s for the quit. It comes only once the click has finished, and then nothing
            // is playing.
            Assert.True(Host.RunUntil(() => Engine.QuitRequested, 5));
            Assert.False(ClientRun.Audio.isPlaying);
        }

        [Fact]
        public void Sound_lists_are_swapped_on_each_scene_load_and_an_unknown_clip_is_only_logged()
        {
            run = new ClientRun(offline: true);
            // Each scene has its own SoundBucket, and the clip named click in each is a distinct
            // object.
            var loginClick = UnityEngine.Object.FindObjectOfType<SoundBucket>().sounds.First(c => c.name == "click");
            ClientRun.Click("LoginButton");
            Assert.True(Host.RunUntil(() => Engine.ActiveScene == LobbyScene.Name));
            var lobbyClick = UnityEngine.Object.FindObjectOfType<SoundBucket>().sounds.First(c => c.name == "click");

            // Cleared so that Single below sees only the click played here.
            ClientRun.Audio.oneShots.Clear();
            SoundManager.Instance.Play("click");
            Assert.Same(lobbyClick, ClientRun.Audio.oneShots.Single().clip);
            Assert.NotSame(loginClick, lobbyClick);

            // The capture collects log output until it is disposed at the end of the test.
            using var log = new Support.Capture();
            SoundManager.Instance.Play("ruler_snap"); // only in the login scene's list
            Assert.Contains("AudioClip(ruler_snap) Not found", log.Text);
            // The missing clip is only logged; no one-shot is added.
            Assert.Single(ClientRun.Audio.oneShots);
            SoundManager.Instance.StopBackground();
            Assert.True(Host.RunUntil(() => !SoundManager.Instance.IsBackgroundPlaying(), 3)); // after the click's 0.3 s
        }

        [Fact]
        public void A_sound_manager_placed_in_the_scene_plays_through_its_own_audio_source()
        {
            Support.NewRun();
            Support.Scene("Placed", () =>
            {
                // The SoundManager is placed on an object named Sounds. Instance must resolve to
                // this component, and the name check confirms it.
                new GameObject("Sounds").AddComponent<SoundManager>();
                SceneKit.Sounds(new[] { ("intro", 30f) }, ("click", 0.3f));
            });
            SoundManager.Instance.PlayBackground("intro");
            SoundManager.Instance.Play("click");
            Assert.True(SoundManager.Instance.IsBackgroundPlaying());
            Assert.Equal("Sounds", SoundManager.Instance.name);
        }
    }
}
