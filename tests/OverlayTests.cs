using System;
using System.Linq;
using HighlightingSystem;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ModularClient.Tests
{
    // J6-J9 and J12: the log switch, overlays, the highlight test and the small helpers.
    public class OverlayTests : IDisposable
    {
        /// <summary>
        /// Set by the tests that need a client run and left null by the two that only call
        /// Support.NewRun, hence the null-conditional dispose.
        /// </summary>
        ClientRun run;
        /// <summary>
        /// Resetting after the dispose leaves the next test a fresh engine with no subscribers left
        /// on the static callbacks.
        /// </summary>
        public void Dispose() { run?.Dispose(); Support.NewRun(); }
        /// <summary>
        /// A fixed step keeps timing deterministic; for example, 200 frames advance 200/60 ≈ 3.33 s
        /// of simulated time.
        /// </summary>
        static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(1f / 60); }

        [Fact]
        public void Logging_off_silences_Debug_after_its_notice()
        {
            run = new ClientRun();
            // The switch is set before Start, and the capture below is opened before Start too, so
            // the notice printed when logging is turned off is recorded.
            run.Settings.UseLog = false;
            using var log = new Support.Capture();
            run.Start();
            Debug.Log("hidden message");
            Debug.LogError("hidden error");
            // The notice itself must still reach the console, but nothing logged through Debug
            // afterwards may.
            Assert.Contains("Unity Logger : Disable", log.Text);
            Assert.DoesNotContain("hidden", log.Text);
        }

        [Fact]
        public void The_frame_rate_overlay_shows_only_when_switched_on()
        {
            run = new ClientRun();
            run.Settings.ShowFramerate = true;
            Engine.LoadSceneNow(ProductScene.Pump);
            // Every frame lasts 1/60 s, and 1000/60 ≈ 16.7 ms is 60 fps, which is exactly the text
            // the overlay must draw.
            Frames(200);
            Assert.Contains("16.7 ms (60 fps)", GUI.drawn);

            // The scene is reloaded after the switch changes, and five frames later no drawn
            // string may mention fps.
            run.Settings.ShowFramerate = false;
            Engine.LoadSceneNow(ProductScene.Pump);
            Frames(5);
            Assert.DoesNotContain(GUI.drawn, d => d.Contains("fps"));
        }

        [Fact]
        public void Ctrl_Shift_6_shows_the_TC6_overlay_and_the_product_scene_load_time()
        {
            run = new ClientRun();
            Commands.Key(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Alpha6);
            Assert.Contains("TC6 Activation", GUI.drawn);
            // A chord that lacks Ctrl must not toggle the overlay, so its text is still drawn.
            Commands.Key(KeyCode.LeftShift, KeyCode.Alpha6); // without Ctrl: nothing
            Assert.Contains("TC6 Activation", GUI.drawn);

            // Points the bundle download at the run's local HTTP server, so the download scene can
            // fetch the Pump product and move on to it within 10 s.
            DataParams.bundlesUrl = "http://127.0.0.1:" + run.Http.Port + "/files/products/Pump";
            Engine.LoadSceneNow(DownloadScene.Name);
            Assert.True(Host.RunUntil(() => Engine.ActiveScene == ProductScene.Pump, 10));
            Frames(1);
            // One frame after the product scene is active, the overlay reports the elapsed seconds
            // of that load.
            Assert.Contains(GUI.drawn, d => d.StartsWith("TC6> Elapsed(sec): "));

            // The same chord a second time turns the overlay off and removes every TC6 line.
            Commands.Key(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Alpha6);
            Assert.DoesNotContain(GUI.drawn, d => d.StartsWith("TC6"));
        }

        [Fact]
        public void F8_turns_the_flashing_highlight_on_the_target_on_and_off()
        {
            run = new ClientRun();
            Engine.LoadSceneNow(ProductScene.Pump);
            Frames(2);
            var target = UnityEngine.Object.FindObjectOfType<TestLoopCtrl>().target;
            Commands.Key(KeyCode.F8);
            Assert.True(target.GetComponent<Highlighter>().flashing);
            Assert.Equal(Color.red, target.GetComponent<Highlighter>().flashColor1);
            Commands.Key(KeyCode.F8);
            // Turning the highlight off removes the Highlighter component entirely rather than
            // only stopping its flashing, and the third press adds it back.
            Assert.Null(target.GetComponent<Highlighter>());
            Commands.Key(KeyCode.F8);
            Assert.True(target.GetComponent<Highlighter>().flashing);
        }

        [Fact]
        public void UIBatch_collects_orders_spreads_and_scales_its_child_buttons()
        {
            Support.NewRun();
            UIBatch batch = null;
            Button a = null, b = null, c = null;
            Support.Scene("Batch", () =>
            {
                var bar = SceneKit.Ui("Bar");
                batch = bar.AddComponent<UIBatch>();
                var group = SceneKit.Ui("Group", bar.transform);
                // C sits inside a nested group, so the centre below only includes it if
                // FindAddChildButton searches deeper than the bar's direct children.
                c = SceneKit.Button("C", group.transform); c.transform.localPosition = new Vector3(40, 0, 0);
                a = SceneKit.Button("A", bar.transform); a.transform.localPosition = new Vector3(-40, 0, 0);
                b = SceneKit.Button("B", bar.transform); b.transform.localPosition = new Vector3(10, 0, 0);
                SceneKit.HoverFeedback(b.gameObject);
            });
            Assert.False(batch.enabled);
            batch.FindAddChildButton(batch.transform);
            // The centre is the mean of the three x positions: (40 − 40 + 10) / 3 = 10/3.
            Assert.Equal(new Vector3(10 / 3f, 0, 0), batch.FindCenterPosition(UIBatch.BacthDirection.horizontal));
            batch.ButtonOrderSorting(UIBatch.BacthDirection.horizontal);
            batch.uiScale = 2;
            batch.ButtonBacth(UIBatch.BacthDirection.horizontal);
            // Each button keeps its side of the centre and its distance is multiplied by uiScale;
            // A at −40 moves to 10/3 − 2·(10/3 + 40) ≈ −83.33, and B at 10 moves to 10/3 + 2·(10 −
            // 10/3) ≈ 16.67.
            Assert.Equal(10 / 3f - 2 * (10 / 3f + 40), a.transform.localPosition.x, 3); // twice as far from the centre
            Assert.Equal(10 / 3f + 2 * (10 - 10 / 3f), b.transform.localPosition.x, 3);
            batch.ButtonScaling();
            Assert.Equal(2f, c.transform.localScale.x);
            // The hover component is rescaled along with the button: its default scale becomes 2
            // and its hover scale becomes 2.2.
            Assert.Equal(2.2f, b.GetComponent<UIHoverEvent>().hoverScale, 3);
            Assert.Equal(new Vector3(2, 2, 2), b.GetComponent<UIHoverEvent>().defaultScale);
            batch.UIScaling();
            Assert.Equal(2f, batch.transform.localScale.x);
        }

        [Fact]
        public void Helpers_answer_for_their_callers()
        {
            Support.NewRun();
            var parts = new[] { new GameObject("A"), new GameObject("B"), new GameObject("C") };
            var source = new GameObject("S").AddComponent<FlowStart>();
            source.visibleObjects = parts;
            source.optionUnits = parts.Select(p => new ModularCommonUI.SlotItem { desc = p.name }).ToArray();
            var reverse = new GameObject("R").AddComponent<FlowStart>();
            // Copies the first three entries of both arrays from source into reverse in backward
            // order, while the source arrays keep their own order.
            reverse.ReverseUnits(source, reverse, 3);
            Assert.Equal(new[] { "C", "B", "A" }, reverse.visibleObjects.Select(o => o.name));
            Assert.Equal(new[] { "C", "B", "A" }, reverse.optionUnits.Select(o => o.desc));
            Assert.Equal(3, reverse.arraySize);
            Assert.Equal("A", source.visibleObjects[0].name); // the source keeps its order

            // Builds the chain A > B > C so the ancestor checks below cross two levels.
            parts[2].transform.SetParent(parts[1].transform);
            parts[1].transform.SetParent(parts[0].transform);
            Assert.True(FindUtilty.FindCheckParent(parts[2].transform, parts[0].transform));
            Assert.False(FindUtilty.FindCheckParent(parts[0].transform, parts[2].transform));
            // The count limits how many entries are searched: with 2, B is among A and B; with 1,
            // only A is checked, so B is not found.
            Assert.True(FindUtilty.FindTarget(new[] { parts[0].transform, parts[1].transform }, 2, parts[1].transform));
            Assert.False(FindUtilty.FindTarget(new[] { parts[0].transform, parts[1].transform }, 1, parts[1].transform));

            var stream = new System.IO.MemoryStream();
            // The round trip mixes Hangul and ASCII text, so the string must survive a multi-byte
            // encoding unchanged.
            NetString.WriteString(new System.IO.BinaryWriter(stream), "펌프 Pump");
            stream.Position = 0;
            string text = null;
            NetString.ReadString(new System.IO.BinaryReader(stream), ref text);
            Assert.Equal("펌프 Pump", text);
            // The text is cut at the first NUL and the leading space is trimmed: " ab\0\0junk"
            // becomes "ab".
            Assert.Equal("ab", NetString.ExtendedTrim(" ab\0\0junk"));
        }
    }
}
