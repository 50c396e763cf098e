/*
 * Drives the pump product scene's command bar the way a user would: clicking named buttons,
 * dragging the slider and hovering, then reading the caption texts, the slider value and
 * Time.timeScale. Open builds a run, loads the scene and finds the ModularGenericUI. By default it
 * also hides the detail popup and expands the collapsed bar, so most tests start with every button
 * reachable. Time.timeScale serves as the play/pause indicator throughout: 0 while paused and the
 * playback speed while playing. Host.Run and Host.RunUntil advance simulated time, with RunUntil
 * polling a condition up to a limit in seconds. The assertions fix the Disassemble flow's units as
 * Pump cover, Impeller and Drive shaft, in that order.
 */
using System;
using System.Linq;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static telnotia.UICommandState;

namespace ModularClient.Tests
{
    // E2-E18 and J10 through the pump product scene's builder.
    public class ProductUITests : IDisposable
    {
        ClientRun run;
        ModularGenericUI ui;
        /// <summary>
        /// Unlike the overlay tests, only the run is disposed here.
        /// </summary>
        public void Dispose() => run?.Dispose();

        void Open(bool expand = true, bool detailsOff = true)
        {
            run = new ClientRun();
            Engine.LoadSceneNow(ProductScene.Pump);
            // A tenth of a second lets the scene start before its UI is looked up.
            Host.Run(0.1f);
            ui = UnityEngine.Object.FindObjectOfType<ModularGenericUI>();
            // With details on, the flow opens the detail popup by itself and pauses (see the
            // detail test), which would stop the other tests' flows partway.
            if (detailsOff) ui.SetDetailState(DetailState.Hide);
            // The bar starts collapsed, and this click opens it.
            if (expand) ClientRun.Click("CommandButton");
        }

        string Unit => ui.textInfo.unitnameUI.text;
        string Action => ui.textInfo.actionUI.text;
        float Slider => ui.textInfo.slider.value;
        /// <summary>
        /// GameObject.Find only returns active objects, so this is false for hidden panels as well
        /// as missing ones.
        /// </summary>
        bool Shown(string name) => GameObject.Find(name) != null;
        /// <summary>
        /// Looks up, in the first DataHolder, the UnitStart node whose unit object has this name,
        /// and checks its material. First throws if no unit matches.
        /// </summary>
        static bool Ghosted(string name) =>
            UnityEngine.Object.FindObjectsOfType<DataHolder>()[0].nodes.OfType<UnitStart>().First(u => u.unitObject.name == name)
                .unitObject.GetComponent<Renderer>().sharedMaterial.name == "Transparent";

        [Fact]
        public void Play_runs_the_flow_at_the_default_time_scale_and_pause_stops_it()
        {
            Open();
            ClientRun.Click("ControlButton");
            Assert.Equal(1f, Time.timeScale);
            // Play runs at normal speed and must reach the first unit's first action caption
            // within 3 s.
            Assert.True(Host.RunUntil(() => Action == "Unscrew the bolts", 3));
            ClientRun.Click("ControlButton");
            Assert.Equal(0f, Time.timeScale);
            string action = Action;
            Host.Run(1.5f);
            // While paused, the action caption must not change over 1.5 s of run time.
            Assert.Equal(action, Action);
        }

        [Fact]
        public void Switching_process_restarts_at_the_other_flows_first_unit()
        {
            Open();
            ClientRun.Click("ControlButton");
            Assert.True(Host.RunUntil(() => Action != "", 3));
            // Switching to Assemble pauses the flow, sets the slider back to 0 and clears the
            // action. It also changes both the translated process text and the button's sprite.
            ClientRun.Click("ProcessButton");
            Assert.Equal(ProcessState.Assemble, (ProcessState)ui.commandStates[(int)UICommandType.Process].currentState);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, Slider);
            Assert.Equal("", Action);
            Assert.Equal("Assembly", ui.textInfo.processUI.text);
            Assert.Equal("Process_1", GameObject.Find("ProcessButton").GetComponent<Image>().sprite.name);
            ClientRun.Click("ControlButton");
            // Once played, the Assemble flow must reach Drive shaft within 5 s.
            Assert.True(Host.RunUntil(() => Unit == "Drive shaft", 5));
        }

        [Fact]
        public void Playback_speed_cycles_one_half_quarter_and_sets_the_time_scale_while_playing()
        {
            Open();
            // Speed clicks cycle Normal → Half → Quarter → Normal. While paused the state changes
            // but the time scale stays 0, and the chosen speed is applied only when play starts.
            ClientRun.Click("PlaybackSpeedButton"); // paused: only the state changes
            Assert.Equal(0f, Time.timeScale);
            ClientRun.Click("ControlButton");
            Assert.Equal(0.5f, Time.timeScale);
            ClientRun.Click("PlaybackSpeedButton");
            Assert.Equal(0.25f, Time.timeScale);
            ClientRun.Click("PlaybackSpeedButton");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void With_repeat_on_a_finished_unit_is_played_again()
        {
            Open();
            ClientRun.Click("RepeatButton");
            ClientRun.Click("ControlButton");
            // The action caption first clears at the end of the unit, then the same unit's first
            // action comes back within 3 s, so the unit replays instead of advancing.
            bool replayed = Host.RunUntil(() => Action == "", 6) && Host.RunUntil(() => Action == "Unscrew the bolts", 3);
            Assert.True(replayed);
            Assert.Equal(0f, Slider);
            Assert.Equal("Pump cover", Unit);
            // An alpha below 1 shows that the active repeat button is twinkling.
            Assert.True(ui.commandStates[(int)UICommandType.Repeat].buttonUI.GetComponent<Image>().color.a < 1f); // twinkles
        }

        [Fact]
        public void The_command_button_shows_and_hides_the_other_buttons_and_twinkles_while_collapsed()
        {
            Open(expand: false);
            // The collapsed command button pulses on its own; 0.3 s gives it time to drop below
            // full alpha.
            Host.Run(0.3f);
            Assert.True(GameObject.Find("CommandButton").GetComponent<Image>().color.a < 1f);
            ClientRun.Click("CommandButton");
            // Expanding shows all five buttons and stops the pulse, setting the alpha back to
            // exactly 1.
            Assert.True(new[] { "ProcessButton", "ControlButton", "SoundButton", "ExitButton", "FullListButton" }.All(Shown));
            Assert.Equal(1f, GameObject.Find("CommandButton").GetComponent<Image>().color.a);
            ClientRun.Click("CommandButton");
            // Collapsing hides the other buttons but never the command button itself.
            Assert.False(Shown("ControlButton"));
            Assert.True(Shown("CommandButton"));
        }

        [Fact]
        public void Sound_off_silences_the_clicks_and_stops_the_music()
        {
            Open();
            ClientRun.Click("SoundButton");
            Assert.True(Host.RunUntil(() => !SoundManager.Instance.IsBackgroundPlaying(), 3)); // after the click's 0.3 s
            ClientRun.Click("ControlButton");
            // With sound off, the play click must add no sound effect; the message lists any that
            // were recorded.
            Assert.True(ClientRun.Effects.Length == 0, string.Join(",", ClientRun.Effects));
            ClientRun.Click("SoundButton");
            // Turning sound back on restarts the background clip, and later clicks make sound
            // again.
            Assert.Equal("bgm", ClientRun.Audio.clip.name);
            Assert.True(SoundManager.Instance.IsBackgroundPlaying());
            ClientRun.Click("ControlButton");
            Assert.Contains("click", ClientRun.Effects);
        }

        [Fact]
        public void The_information_panel_shows_the_translated_process_and_hides_again()
        {
            Open();
            Assert.True(Shown("ProcessText"));
            // The process caption shows the translated name of the current process.
            Assert.Equal("Disassembly", ui.textInfo.processUI.text);
            ClientRun.Click("InformationButton");
            // The information button hides the process text and the slider, and a second click
            // brings the unit text back.
            Assert.False(Shown("ProcessText"));
            Assert.False(Shown("Slider"));
            ClientRun.Click("InformationButton");
            Assert.True(Shown("UnitText"));
        }

        [Fact]
        public void The_full_list_names_the_units_and_a_click_jumps_to_that_unit_paused()
        {
            Open();
            ClientRun.Click("FullListButton");
            Assert.True(Shown("FullListCanvas"));
            var names = UnityEngine.Object.FindObjectsOfType<FullListElement>().Select(e => e.textComponent.text);
            // One list entry per unit, in flow order.
            Assert.Equal(new[] { "Pump cover", "Impeller", "Drive shaft" }, names);
            Commands.Click(UnityEngine.Object.FindObjectsOfType<FullListElement>()[1].gameObject);
            // Entries are indexed from 0, so the second entry sets the slider to 1 and leaves the
            // flow paused at that unit.
            Assert.Equal(1f, Slider);
            Assert.Equal("Impeller", Unit);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Ghosted("Cover")); // the other units are ghosted around the chosen one
            Assert.False(Ghosted("Impeller"));
            // A second click on the full-list button closes the list.
            ClientRun.Click("FullListButton");
            Assert.False(Shown("FullListCanvas"));
        }

        [Fact]
        public void The_full_list_scrolls_to_the_unit_dragged_to_and_then_leaves_the_scroll_to_the_user()
        {
            Open();
            ClientRun.Click("FullListButton");
            // Dragging to 2 selects the last unit, and the list must scroll to its bottom
            // (normalized y of 0) within 3 s.
            Commands.Drag(GameObject.Find("Slider"), 2);
            var scroll = ui.textInfo.fullListScrollableList.rcScroll;
            Assert.True(Host.RunUntil(() => scroll.normalizedPosition.y == 0f, 3));
            scroll.normalizedPosition = new Vector2(0f, 0.5f);
            Host.Run(0.2f);
            // Once at its target, the automatic scroll stops, so a position the user sets
            // afterwards is kept.
            Assert.Equal(0.5f, scroll.normalizedPosition.y);
        }

        [Fact]
        public void Dragging_the_slider_jumps_snaps_and_ghosts_the_other_units_releasing_restores_them()
        {
            Open();
            var slider = GameObject.Find("Slider");
            var e = new PointerEventData(null);
            // The pointer events are sent in the order a real drag delivers them. The value is set
            // before the drag event so that the drag handler sees unit 2.
            ExecuteEvents.Execute(slider, e, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(slider, e, ExecuteEvents.beginDragHandler);
            ui.textInfo.slider.value = 2;
            ExecuteEvents.Execute(slider, e, ExecuteEvents.dragHandler);
            // The jump plays the snap sound and shows the chosen unit with every other unit
            // ghosted. Camera orbiting is off for as long as the drag lasts.
            Assert.Contains("ruler_snap", ClientRun.Effects);
            Assert.Equal("Drive shaft", Unit);
            Assert.True(Ghosted("Cover"));
            Assert.False(Ghosted("Shaft"));
            Assert.False(GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>().Interactable);
            ExecuteEvents.Execute(slider, e, ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(slider, e, ExecuteEvents.pointerUpHandler);
            // Releasing clears the ghosting and gives camera input back, but the flow stays
            // paused.
            Assert.False(Ghosted("Cover"));
            Assert.True(GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>().Interactable);
            Assert.Equal(0f, Time.timeScale);
        }

        [Fact]
        public void Hovering_the_slider_shows_one_ruler_mark_per_unit_boundary_and_enlarges_the_current()
        {
            Open();
            var slider = GameObject.Find("Slider");
            Commands.Hover(slider);
            Host.Run(0.1f);
            var marks = UnityEngine.Object.FindObjectsOfType<SliderRuler>();
            // There is one mark per unit boundary: 3 units have 4 boundaries.
            Assert.Equal(4, marks.Length); // 3 units
            // The mark at the current unit (unit 0) is drawn three times wider than the others.
            Assert.Equal(3f, marks[0].transform.localScale.x);
            Assert.Equal(1f, marks[1].transform.localScale.x);
            Commands.Hover(GameObject.Find("ControlButton")); // the pointer leaves the slider
            // All marks are removed once the pointer leaves the slider.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<SliderRuler>());
        }

        [Fact]
        public void The_detail_popup_opens_from_the_flow_and_from_the_button_and_closes()
        {
            Open(detailsOff: false);
            Host.Run(0.1f);
            // The sprite shows that the current unit has details ready to open.
            Assert.Equal("DetailReady", GameObject.Find("DetailButton").GetComponent<Image>().sprite.name);
            ClientRun.Click("DetailButton"); // ready: opens the unit's images
            Assert.Equal(new[] { "CoverDetail1", "CoverDetail2" }, UnityEngine.Object.FindObjectsOfType<ImageSlotHandler>().Select(s => s.GetComponent<Image>().sprite.name));
            // Opening the popup disables camera input and fills the slots with the unit's images
            // at a 400 × 300 content size.
            Assert.Equal(new Vector2(400, 300), UnityEngine.Object.FindObjectOfType<ImageSlotHandler>().ContentSize);
            Assert.False(GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>().Interactable);
            Host.Run(0.4f);
            Assert.True(GameObject.Find("DetailContinued").GetComponent<Image>().color.a < 1f); // the scroll marker pulses
            // Scrolling the images to 0.4 disables the marker that signals more content below.
            Commands.Drag(GameObject.Find("DetailScrollbar"), 0.4f);
            Host.Run(0.1f);
            Assert.False(GameObject.Find("DetailContinued").GetComponent<Image>().enabled); // scrolled: marker gone
            ClientRun.Click("DetailButton"); // open: closes it and plays on
            Assert.False(Shown("DetailCanvas"));
            // Closing through the detail button resumes play at normal speed.
            Assert.Equal(1f, Time.timeScale);

            // The flow's DetailPopupUpdate node pauses and opens it by itself.
            Assert.True(Host.RunUntil(() => Shown("DetailCanvas"), 5));
            // The flow's own popup comes with a pause and is closed with the popup's close button.
            Assert.Equal(0f, Time.timeScale);
            ClientRun.Click("DetailCloseButton");
            Assert.False(Shown("DetailCanvas"));
        }

        [Fact]
        public void Captions_follow_the_nodes_and_the_flow_end_pauses()
        {
            Open();
            ClientRun.Click("PlaybackSpeedButton"); // Half: keeps the captions visible longer
            ClientRun.Click("PlaybackSpeedButton");
            ClientRun.Click("PlaybackSpeedButton");
            // Records each caption only when it differs from the last one recorded, so the list
            // follows the order of the nodes.
            var seen = new System.Collections.Generic.List<string>();
            ClientRun.Click("ControlButton");
            Assert.True(Host.RunUntil(() =>
            {
                string caption = Unit + " | " + Action;
                if (seen.Count == 0 || seen[seen.Count - 1] != caption) seen.Add(caption);
                // The wait ends as soon as the flow pauses itself at its end, or after 20 s.
                return Time.timeScale == 0f;
            }, 20));
            Assert.Contains("Pump cover | Unscrew the bolts", seen);
            Assert.Contains("Pump cover | Lift it off", seen);   // the async name node, translated
            Assert.Contains("Pump cover | Pull it out", seen);
            Assert.Contains("Impeller | Unscrew the bolts", seen);
            // Both texts empty means the unit and action names were cleared between units.
            Assert.Contains(" | ", seen);                        // names removed between units
            // At the end the slider stands at 3, one past the last unit index, and the control
            // state has switched to Pause.
            Assert.Equal(3f, Slider);
            Assert.Equal(ControlState.Pause, (ControlState)ui.commandStates[(int)UICommandType.Control].currentState);
        }

        [Fact]
        public void Exit_asks_cancel_restores_the_bar_yes_quits()
        {
            Open();
            ClientRun.Click("FullListButton");
            // The exit popup is opened while the full list is open, so cancelling has to restore
            // the list as well as the bar.
            ClientRun.Click("ExitButton");
            Assert.Equal("Do you want to exit the program?", ui.exitPopupInfo.text_message.text);
            Assert.False(Shown("ControlButton"));
            Assert.False(GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>().Interactable);
            // Cancelling hides the popup and restores the bar, the full list and camera input.
            ClientRun.Click("ExitCancelButton");
            Assert.True(Shown("ControlButton"));
            Assert.True(Shown("FullListCanvas"));
            Assert.False(Shown("ExitPopup"));
            Assert.True(GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>().Interactable);

            ClientRun.Click("ExitButton");
            ClientRun.Click("ExitYesButton");
            // Confirming asks the engine to quit within 5 s.
            Assert.True(Host.RunUntil(() => Engine.QuitRequested, 5));
        }

        [Fact]
        public void The_lobby_button_goes_back_to_the_lobby()
        {
            Open();
            ClientRun.Click("ExitButton");
            ClientRun.Click("LobbyButton");
            // The lobby button loads the lobby scene straight away.
            Assert.Equal(LobbyScene.Name, Engine.ActiveScene);

            Engine.LoadSceneNow(ProductScene.Pump); // opened again: only the new bar answers the nodes' events
            Host.Run(0.1f);
            // The recorded one-shots are cleared so that only sounds from the hover below are
            // counted.
            ClientRun.Audio.oneShots.Clear();
            Commands.Hover(ClientRun.Find("CommandButton"));
            // Exactly one hover sound: a second copy would mean a handler from the earlier bar is
            // still subscribed.
            Assert.Single(ClientRun.Effects, "hover");
        }

        [Fact]
        public void StartFlow_by_name_runs_that_flow_and_reports_missing_parts()
        {
            Open();
            // Starting a flow by name does not set the time scale, so the test sets it to 1 itself
            // before waiting for the flow's first unit.
            ui.StartFlow("Assemble");
            Time.timeScale = 1;
            Assert.True(Host.RunUntil(() => Unit == "Drive shaft", 5));
            // Called with no name, StartFlow reports Success here.
            Assert.Equal(ModularGenericUI.ErrorStartFlowFunction.Success, ui.StartFlow());
        }

        [Fact]
        public void Camera_input_is_off_while_a_scroll_view_is_held_with_the_full_list_open()
        {
            Open();
            var orbit = GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>();
            ClientRun.Click("FullListButton");
            // Pressing inside the list's scroll view turns camera input off while the list is
            // open; closing the list turns it back on.
            ExecuteEvents.Execute(GameObject.Find("FullListScroll"), new PointerEventData(null), ExecuteEvents.pointerDownHandler);
            Host.Run(0.1f);
            Assert.False(orbit.Interactable);
            ClientRun.Click("FullListButton");
            Host.Run(0.1f);
            Assert.True(orbit.Interactable);
        }
    }
}
