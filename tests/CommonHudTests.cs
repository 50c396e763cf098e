/*
 * Tests the older HUD, ModularCommonUI, in the gearbox scene. Open loads the scene, runs it for
 * 0.1 s and normally ends the intro with a left click. A test that calls Open twice reuses the
 * same ClientRun, restarting the host rather than building new servers. That is how the options
 * test sees toggles saved by its first run. Shown counts an object as visible when GameObject.Find
 * returns it, and most checks go by object names and the HUD's own properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ModularClient.Tests
{
    // F1-F7 through the gearbox scene's builder (the older HUD).
    public class CommonHudTests : IDisposable
    {
        ClientRun run;
        ModularCommonUI hud;
        public void Dispose() => run?.Dispose();

        void Open(bool introDone = true)
        {
            // First call builds the run with its servers; a later call restarts the host on the
            // same settings and home folder.
            if (run == null) run = new ClientRun(); else run.Start();
            Engine.LoadSceneNow(GearboxScene.Name);
            Host.Run(0.1f);
            hud = ModularCommonUI.Instance;
            if (introDone) Commands.Key(KeyCode.Mouse0);
        }

        static bool Shown(string name) => GameObject.Find(name) != null;
        /// <summary>
        /// Unit finds the named flow's start node, collects that flow's unit nodes in order with
        /// FindUnitNodes, and returns the one at index i. An index past the end throws.
        /// </summary>
        Node Unit(string flow, int i)
        {
            var holder = UnityEngine.Object.FindObjectOfType<DataHolder>();
            var units = new List<Node>();
            holder.FindUnitNodes(holder.GetNodeByID(holder.FindStartFlow(flow).nodeID), ref units);
            return units[i];
        }

        [Fact]
        public void Titles_start_hidden_and_the_buttons_and_progress_bar_appear_when_the_intro_ends()
        {
            // Before the intro ends, the titles, the assemble name and all four buttons and panels
            // must stay hidden.
            Open(introDone: false);
            Assert.False(hud.IsTitlesActive());
            Assert.Equal("", hud.AssembleName);
            Assert.False(Shown("PlayButton") || Shown("OptionButton") || Shown("OptionPanel") || Shown("DetailPanel"));
            // The click that ends the intro must show Play, Option and the progress bar together.
            Commands.Key(KeyCode.Mouse0);
            Assert.True(Shown("PlayButton") && Shown("OptionButton") && hud.IsProgressbarActive());
        }

        [Fact]
        public void Hovering_a_button_scales_it_and_shows_its_translated_label_until_the_pointer_leaves()
        {
            Open();
            var play = GameObject.Find("PlayButton");
            // Hovering Play grows it to 1.1 and shows its translated label.
            Commands.Hover(play);
            Assert.Equal(1.1f, play.transform.localScale.x, 3);
            Assert.Equal("Play or pause the training", GameObject.Find("Tooltip").GetComponent<Text>().text);
            // Moving to Option must bring Play back to 1. The single tooltip is now expected under
            // OptionButton, which proves Play's label is gone.
            Commands.Hover(GameObject.Find("OptionButton"));
            Assert.Equal(1f, play.transform.localScale.x, 3);
            Assert.Equal("OptionButton", GameObject.Find("Tooltip").transform.parent.name); // Play's label hidden
        }

        [Fact]
        public void Options_open_and_close_and_the_five_toggles_survive_a_restart()
        {
            Open();
            // The defaults for the five toggles are the first two off and the last three on.
            Assert.Equal(new[] { false, false, true, true, true }, hud.optToggles.Select(t => t.isOn));
            ClientRun.Click("OptionButton");
            Assert.True(Shown("OptionPanel"));
            Assert.False(Shown("PlayButton"));
            // While the panel is open, the orbit camera takes no input.
            Assert.False(GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>().Interactable);
            ClientRun.Click("ShowPartnameToggle");
            ClientRun.Click("SoundOnToggle");
            ClientRun.Click("CloseOptionButton");
            Assert.False(Shown("OptionPanel"));
            Assert.True(Shown("PlayButton"));

            // The second Open restarts the program. The two toggles changed above must come back
            // as changed, and ShowHelp must keep its default of on.
            Open();
            Assert.True(hud.ShowPartname);
            Assert.False(hud.SoundOn);
            Assert.True(hud.ShowHelp);
        }

        [Fact]
        public void The_play_button_label_toggles_but_not_while_the_options_are_open()
        {
            Open();
            // One click on Play switches the label to "Pause".
            ClientRun.Click("PlayButton");
            Assert.Equal("Pause", hud.playButtonText.text);
            // With the options open, a play click must leave the label alone; after they close, a
            // click switches it back to "Play".
            hud.OnOptionClicked();
            hud.OnClickPlayButton();
            Assert.Equal("Pause", hud.playButtonText.text);
            hud.OnOptionClosed();
            ClientRun.Click("PlayButton");
            Assert.Equal("Play", hud.playButtonText.text);
        }

        [Fact]
        public void The_assemble_toggle_fills_the_unit_slots_and_a_click_colours_the_chosen_one()
        {
            Open();
            // The flow started here hands over the assembly units, and 0.2 s gives it time to run
            // first.
            ClientRun.Click("StartAssembleButton"); // its UISettings node hands the assembly units over
            Host.Run(0.2f);
            ClientRun.Click("OptionButton");
            ClientRun.Click("AssembleToggle");
            Assert.Equal("Assemble", hud.assembleToggle.text);
            Assert.Equal("Assemble", hud.AssembleName);
            // The slots are expected in assembly order, each showing its unit's name and icon.
            var slots = UnityEngine.Object.FindObjectsOfType<SlotItemHandler>();
            Assert.Equal(new[] { "Output shaft", "Gear set", "Housing" }, slots.Select(s => s.description.text));
            Assert.Equal("OutputIcon", slots[0].image.sprite.name);

            // Clicking the second slot colours it as selected. Slots before it are marked passed
            // and slots after it normal.
            ClientRun.Click("Gear set");
            Assert.Equal(hud.slotPassed, slots[0].GetComponent<Image>().color);
            Assert.Equal(hud.slotSelected, slots[1].GetComponent<Image>().color);
            Assert.Equal(hud.slotNormal, slots[2].GetComponent<Image>().color);

            // A second click on the toggle changes mode, and the slots come back in the opposite
            // order.
            ClientRun.Click("AssembleToggle");
            Assert.Equal(new[] { "Housing", "Gear set", "Output shaft" }, UnityEngine.Object.FindObjectsOfType<SlotItemHandler>().Select(s => s.description.text));
        }

        [Fact]
        public void Detail_slots_are_set_sized_and_cleared_also_by_the_DetailPopupRemove_node()
        {
            Open();
            // The sprites are 400×200 and 100×100. The expected heights fit a slot width of 300:
            // 300 × 200 / 400 = 150 and 300 × 100 / 100 = 300.
            var sprites = new List<Sprite> { SceneKit.Sprite("A", 400, 200), SceneKit.Sprite("B", 100, 100) };
            hud.ActivateDetailPopup();
            hud.SetDetailSlots(sprites);
            hud.UpdateDetailSlots();
            var slots = UnityEngine.Object.FindObjectsOfType<ImageSlotHandler>();
            Assert.Equal(new[] { "A", "B" }, slots.Select(s => s.GetComponent<Image>().sprite.name));
            Assert.Equal(new[] { 150f, 300f }, slots.Select(s => s.GetComponent<LayoutElement>().preferredHeight));
            // While the detail popup is open, the Play button is hidden.
            Assert.False(Shown("PlayButton"));

            // Closing must destroy every image slot and hide the panel.
            ClientRun.Click("CloseDetailButton");
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<ImageSlotHandler>());
            Assert.False(Shown("DetailPanel"));

            // This time the popup is closed by the disassembly flow's DetailPopupRemove node, with
            // up to 5 given for it to happen. After that the slots are gone and Play is back.
            hud.ActivateDetailPopup();
            hud.SetDetailSlots(new List<Sprite> { SceneKit.Sprite("C", 10, 10) });
            ClientRun.Click("StartDisassembleButton");
            Assert.True(Host.RunUntil(() => !Shown("DetailPanel"), 5));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<ImageSlotHandler>());
            Assert.True(Shown("PlayButton"));
        }

        [Fact]
        public void The_progress_bar_follows_the_unit_in_both_flows()
        {
            Open();
            // In both flows the rate is expected to be the unit's index over three units: index 2
            // gives 2/3 in Disassemble and index 1 gives 1/3 in Assemble.
            hud.UpdateSliderUnits(Unit("Disassemble", 2).uid);
            Assert.Equal(2f / 3, hud.ProgressRate, 3);
            hud.AssembleStatePublic = ModularCommonUI.AssembleState.Assemble;
            hud.UpdateSliderUnits(Unit("Assemble", 1).uid);
            Assert.Equal(1f / 3, hud.ProgressRate, 3);
            // A uid of -1 matches no unit and brings the bar back to 0.
            hud.UpdateSliderUnits(-1);
            Assert.Equal(0f, hud.ProgressRate);
        }

        [Fact]
        public void Title_labels_show_what_they_are_given_and_ActionEnd_clears_the_action()
        {
            Open();
            // Setting PartName with titles active updates partLabel at once.
            hud.ActivateTitles(true);
            hud.AssembleName = "Disassemble";
            hud.PartName = "Housing";
            hud.ActionName = "Loosen the screws";
            Assert.Equal("Housing", hud.partLabel.text);
            ClientRun.Click("StartDisassembleButton");
            // The action name is expected to clear while the part name stays.
            Assert.True(Host.RunUntil(() => hud.ActionName == "", 5)); // the first unit's ActionEnd node
            Assert.Equal("Housing", hud.PartName);
            // Turning the titles off also clears the part name.
            hud.ActivateTitles(false);
            Assert.Equal("", hud.PartName);
            Assert.False(hud.IsTitlesActive());
        }
    }
}
