// Builder of the second sample product's scene, under the older HUD (ModularCommonUI): titles,
// play / option buttons with their hover labels (ButtonEvent, language pack), progress bar,
// options panel with its five toggles, unit slots and the detail popup, both flows with the
// UISettings, ActionEnd and DetailPopupRemove nodes.
using System.Collections.Generic;
using System.Linq;
using telnotia;
using UnityEngine;
using UnityEngine.UI;
using static ModularClient.Example.SceneKit;

namespace ModularClient.Example
{
    public static class GearboxScene
    {
        public const string Name = "GearboxProduct";

        public static void Build(HostSettings settings)
        {
            Sounds(new[] { ("bgm", 60f) }, ("click", 0.3f));

            // One "key,text" line per entry; hud_play and hud_options are the keys the hover
            // labels use further down.
            Language("GearboxLanguage", "hud_play,Play or pause the training\nhud_options,Training options\n");

            var viewpoints = new TextAsset(ProductScene.Viewpoints) { name = "GearboxViewpoints" };
            // The camera rig gets the viewpoint list and the free-camera switch from the settings.
            var cameraSetting = ProductScene.Cameras(viewpoints, settings.FreeCamera);
            // Three units; their order here is the disassembly order.
            var units = ProductScene.Model("GearboxModel", ("Housing", "Housing", 1), ("Gears", "Gear set", 2), ("Output", "Output shaft", 0));

            var holder = new GameObject("DataHolder").AddComponent<DataHolder>();
            var graph = new FlowGraph(holder);
            Flow(graph, "Disassemble", UICommandState.ProcessState.Disassemble, units);
            // AsEnumerable makes Reverse the LINQ copy rather than List.Reverse in place, so units
            // keeps its order for Hud below.
            Flow(graph, "Assemble", UICommandState.ProcessState.Assemble, units.AsEnumerable().Reverse().ToList());

            var hud = Hud(units);
            // The rig's second child must hold the IntroCamera; interrupting the intro calls
            // OnInterrupted on the HUD.
            cameraSetting.transform.GetChild(1).GetComponent<IntroCamera>().onInterrupted.AddPersistentListener(hud.GetComponent<ModularCommonUI>(), "OnInterrupted");
            // The HUD canvas is handed to the VR rig along with the cameras.
            ProductScene.VrRig(cameraSetting, new List<Canvas> { hud.GetComponent<Canvas>() });
        }

        static void Flow(FlowGraph graph, string name, UICommandState.ProcessState type, List<ProductScene.Unit> units)
        {
            var start = graph.Add<FlowStart>();
            start.flowName = name;
            start.assemblyType = type;
            start.assembleName = name;
            // The start node is marked active; both flows are built this way.
            start.active = true;
            Node last = start;
            // Only the assemble flow gets a UISettings node, carrying the unit slots for the
            // options list.
            if (type == UICommandState.ProcessState.Assemble)
            {
                var settings = graph.Add<UISettings>(last);
                settings.optionUnits = units.Select(u => new ModularCommonUI.SlotItem { desc = u.key, sprite = Sprite(u.name + "Icon", 32, 32) }).ToArray();
                last = settings;
            }
            // Each unit adds a chain UnitStart, ActionStart, TimeDelay, ActionEnd,
            // DetailPopupRemove, and the next unit hangs after that DetailPopupRemove. With three
            // units the disassemble flow has 17 nodes and the assemble flow 18, counting start,
            // settings and end.
            foreach (var u in units)
            {
                var unit = graph.Add<UnitStart>(last);
                unit.unitName = u.key;
                unit.unitObject = u.obj;
                unit.detailSprites = u.details;
                var action = graph.Add<ActionStart>(unit);
                // The action names read "Remove Gear set" in disassembly and "Fit Gear set" in
                // assembly.
                action.actionName = type == UICommandState.ProcessState.Assemble ? "Fit " + u.key : "Remove " + u.key;
                var wait = graph.Add<TimeDelay>(action);
                wait.delay = 300;
                var end = graph.Add<ActionEnd>(wait);
                last = graph.Add<DetailPopupRemove>(end);
            }
            // FlowEnd is input-only and closes the chain after the last unit.
            graph.Add<FlowEnd>(last);
        }

        static GameObject Hud(List<ProductScene.Unit> units)
        {
            var canvas = Ui("HudCanvas");
            canvas.AddComponent<Canvas>();
            var hud = canvas.AddComponent<ModularCommonUI>();

            var main = Ui("DefaultUI", canvas.transform);
            hud.titleObject = Ui("Titles", main.transform);
            hud.assembleLabel = Label("AssembleLabel", hud.titleObject.transform);
            hud.partLabel = Label("PartLabel", hud.titleObject.transform);
            hud.actionLabel = Label("ActionLabel", hud.titleObject.transform);
            hud.progressbar = Ui("Progressbar", main.transform).AddComponent<Slider>();
            // The play button's label starts as "Play"; playButtonText is the label the HUD gets.
            hud.pauseButton = Button("PlayButton", main.transform, hud, "OnClickPlayButton");
            hud.playButtonText = Label("Label", hud.pauseButton.transform, "Play");
            hud.optionButton = Button("OptionButton", main.transform, hud, "OnOptionClicked");
            // StartDisassembleButton and StartAssembleButton each pass their flow name to
            // StartFlow. These names match the flowName values set in Flow.
            foreach (var flow in new[] { "Disassemble", "Assemble" })
                Button("Start" + flow + "Button", main.transform).onClick.AddPersistentListener(hud, "StartFlow", flow);
            Label("Label", hud.optionButton.transform, "Options");
            // Each hover label gets a language key, not display text; ButtonEvent shows it through
            // the Tooltip label.
            foreach (var (button, key) in new[] { (hud.pauseButton, "hud_play"), (hud.optionButton, "hud_options") })
            {
                var hover = button.gameObject.AddComponent<ButtonEvent>();
                hover.textUI = Label("Tooltip", button.transform);
                hover.text = key;
            }

            var option = Ui("OptionPanel", canvas.transform);
            var assemble = Button("AssembleToggle", option.transform, hud, "OnClickAssembleToggle");
            // The assemble toggle is a button whose label, starting at "Disassemble", is what the
            // HUD keeps.
            hud.assembleToggle = Label("Label", assemble.transform, "Disassemble");
            // The five option toggles are stored in this order.
            hud.optToggles = new[] { "ShowPartnameToggle", "RepeatSectionToggle", "ShowHelpToggle", "SoundOnToggle", "ShowDetailPopupToggle" }
                .Select(n => Toggle(n, option.transform)).ToArray();
            Button("CloseOptionButton", option.transform, hud, "OnOptionClosed");
            hud.listContents = Ui("UnitList", option.transform);
            hud.listContents.AddComponent<VerticalLayoutGroup>();
            // The slot is built outside the canvas and turned into a prefab; the HUD adds one copy
            // per unit to UnitList.
            var slot = Ui("UnitSlot");
            slot.AddComponent<Image>();
            var handler = slot.AddComponent<SlotItemHandler>();
            handler.image = Ui("Icon", slot.transform).AddComponent<Image>();
            handler.description = Label("Name", slot.transform);
            hud.slotPrefab = Engine.MakePrefab(slot);
            hud.slotNormal = Color.white;
            hud.slotSelected = new Color(0.18f, 0.73f, 0.98f, 1f);
            hud.slotPassed = Color.gray;
            // Disassembly slots follow the original unit order; the assemble flow carries its own
            // reversed slots in UISettings.
            hud.disassemUnitSlotItems = units.Select(u => new ModularCommonUI.SlotItem { desc = u.key, sprite = Sprite(u.name + "Icon", 32, 32) }).ToList();

            var detail = Ui("DetailPanel", canvas.transform);
            hud.detailContent = Ui("DetailContent", detail.transform);
            hud.detailContent.AddComponent<VerticalLayoutGroup>();
            Button("CloseDetailButton", detail.transform, hud, "OnDetailPopupClosed");
            var image = Ui("DetailSlot");
            ((RectTransform)image.transform).sizeDelta = new Vector2(300, 0);
            image.AddComponent<Image>();
            image.AddComponent<ImageSlotHandler>();
            image.AddComponent<LayoutElement>();
            hud.detailSlotPrefab = Engine.MakePrefab(image);

            // The three panels the HUD manages as its common UI: main, options and detail.
            hud.commonUI = new[] { main, option, detail };
            return canvas;
        }
    }
}
