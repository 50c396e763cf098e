// Builder of a product scene with the control bar (ModularGenericUI): the model's units with
// their animations, the node graph of two active flows (Disassemble and Assemble) covering every
// node type, cameras (CameraSetting with intro, orbit, free and smooth cameras), the language
// pack, sounds and the UI parts. Art is blank placeholders.
using System.Collections.Generic;
using System.Linq;
using telnotia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static ModularClient.Example.SceneKit;

namespace ModularClient.Example
{
    /// <summary>
    /// Build is the entry point and runs the other methods in a set order. Cameras must come before
    /// GenericUI, which takes the IntroCamera as CameraSetting's child at index 1. It must also
    /// come before VrRig, which reads CameraSetting's CameraCommon. Model must come before both
    /// Flow calls.
    /// </summary>
    public static class ProductScene
    {
        public const string Pump = "PumpProduct";

        /// <summary>
        /// Three orbital viewpoints, named Front, Side and Top, as JSON. Flow picks them by name,
        /// both in its views array and in the asynchronous camera's "Top", so a renamed entry must
        /// be renamed there too.
        /// </summary>
        public const string Viewpoints =
            "{\"dataToSave\":[" +
            "{\"name\":\"Front\",\"targetPos\":{\"x\":0,\"y\":1,\"z\":0},\"offset\":{\"x\":0,\"y\":0},\"orbitAngle\":{\"x\":0,\"y\":20},\"distance\":8,\"position\":{\"x\":0,\"y\":3.7,\"z\":-7.5}}," +
            "{\"name\":\"Side\",\"targetPos\":{\"x\":0,\"y\":1,\"z\":0},\"offset\":{\"x\":0,\"y\":0},\"orbitAngle\":{\"x\":90,\"y\":10},\"distance\":6,\"position\":{\"x\":-5.9,\"y\":2,\"z\":0}}," +
            "{\"name\":\"Top\",\"targetPos\":{\"x\":0,\"y\":0,\"z\":0},\"offset\":{\"x\":0,\"y\":0},\"orbitAngle\":{\"x\":0,\"y\":80},\"distance\":10,\"position\":{\"x\":0,\"y\":9.8,\"z\":-1.7}}]}";

        /// <summary>
        /// CSV text for the language pack: one key,text row per line, each ending in a newline. The
        /// ID_COVER, ID_IMPELLER and ID_SHAFT keys must match the keys passed to Model.
        /// ID_ASSEMBLE, ID_DISASSEMBLE, ID_LIFT and ID_FASTEN must match the keys Flow writes into
        /// its nodes.
        /// </summary>
        const string Language =
            "ID_DISASSEMBLE,Disassembly\nID_ASSEMBLE,Assembly\nID_CONFIRM_EXIT_PROGRAM,Do you want to exit the program?\n" +
            "ID_COVER,Pump cover\nID_IMPELLER,Impeller\nID_SHAFT,Drive shaft\n" +
            "ID_LIFT,Lift it off\nID_FASTEN,Fasten the bolts\n";

        /// <summary>
        /// One model part as Flow consumes it: the display name, the language key, the scene
        /// object, its animation clip and its detail sprites.
        /// </summary>
        public class Unit
        {
            public string name, key;
            public GameObject obj;
            public AnimationClip clip;
            public Sprite[] details;
        }

        /// <summary>
        /// The scene is built from the settings: FreeCamera feeds CameraCommon and ShowFramerate
        /// feeds FPSDisplay. TestLoopCtrl reads units[0], so Model must always be given at least
        /// one part.
        /// </summary>
        public static void Build(HostSettings settings)
        {
            // One blank 60-second background clip and four blank effect clips, placed in the
            // SoundBucket's backgrounds and sounds lists.
            Sounds(new[] { ("bgm", 60f) }, ("hover", 0.2f), ("click", 0.3f), ("ruler_snap", 0.2f), ("alarm", 1.0f));

            SceneKit.Language("PumpLanguage", Language);

            // This one TextAsset is shared by OrbitalSetting and by every CameraDirecting and
            // CameraDirectingAsync node, so they all read the same viewpoint names.
            var viewpoints = new TextAsset(Viewpoints) { name = "PumpViewpoints" };
            var cameraSetting = Cameras(viewpoints, settings.FreeCamera);
            // Each tuple gives the object name, the language key and the number of detail sprites:
            // Cover gets two and the other parts one each. The parts are stacked at heights 0.8,
            // 1.6 and 2.4.
            var units = Model("PumpModel", ("Cover", "ID_COVER", 2), ("Impeller", "ID_IMPELLER", 1), ("Shaft", "ID_SHAFT", 1));

            var holder = new GameObject("DataHolder").AddComponent<DataHolder>();
            // Both flows are added to this one graph, whose data is kept on the DataHolder
            // component.
            var graph = new FlowGraph(holder);
            Flow(graph, "Disassemble", UICommandState.ProcessState.Disassemble, units, viewpoints);
            // Assemble walks the parts in reverse order: Shaft, Impeller, Cover. AsEnumerable
            // forces the LINQ Reverse, which leaves units untouched, instead of List.Reverse,
            // which would reorder it in place. So units[0] below is still Cover.
            Flow(graph, "Assemble", UICommandState.ProcessState.Assemble, units.AsEnumerable().Reverse().ToList(), viewpoints);

            var environment = new GameObject("EnvironmentSetting").AddComponent<EnvironmentSetting>();
            environment.floor = new GameObject("Floor");
            environment.skybox = new GameObject("Skybox");
            environment.sunLight = new GameObject("SunLight");
            environment.backLight = new GameObject("BackLight");
            // Every environment object here is an empty placeholder, and the back light is turned
            // off.
            environment.useBackLight = false;

            new GameObject("FPSDisplay").AddComponent<FPSDisplay>().showFramerate = settings.ShowFramerate;
            new GameObject("TestLoopCtrl").AddComponent<TestLoopCtrl>().target = units[0].obj;

            // GenericUI returns the canvas object; the ModularGenericUI component on it supplies
            // the canvases for VR.
            var ui = GenericUI(cameraSetting).GetComponent<ModularGenericUI>();
            // The order of this list must match the three entries of CanvasLayout: the control bar
            // at z 2, the full list at 1.9 and the detail popup at 1.8, each scaled by 0.002.
            VrRig(cameraSetting, new List<Canvas> { ui.GetComponent<Canvas>(), ui.textInfo.fullListCanvas, ui.detailPopupInfo.canvas });
        }

        /// <summary>Where VR places the listed canvases in front of the user: the control bar, the full list, the detail popup.</summary>
        public const string CanvasLayout =
            "{\"localPosition\":[{\"x\":0,\"y\":0,\"z\":2},{\"x\":0,\"y\":0,\"z\":1.9},{\"x\":0,\"y\":0,\"z\":1.8}]," +
            "\"localRotation\":[{\"x\":0,\"y\":0,\"z\":0,\"w\":1},{\"x\":0,\"y\":0,\"z\":0,\"w\":1},{\"x\":0,\"y\":0,\"z\":0,\"w\":1}]," +
            "\"localScale\":[{\"x\":0.002,\"y\":0.002,\"z\":0.002},{\"x\":0.002,\"y\":0.002,\"z\":0.002},{\"x\":0.002,\"y\":0.002,\"z\":0.002}]}";

        /// <summary>The VR rig (used when "use VR" is on and a known headset is present) and VRManager choosing it:
        /// [SteamVR], [CameraRig] with the UI camera and two laser controllers with their cursors and
        /// render models, the event system with the VR input module, and the canvas layout JSON.</summary>
        public static VRManager VrRig(GameObject cameraSetting, List<Canvas> canvases)
        {
            var events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            // VRInputModule is placed next to the EventSystem so that UI events come from the
            // lasers.
            events.AddComponent<VRInputModule>();
            new GameObject("[SteamVR]");
            var rig = new GameObject("[CameraRig]");
            var uiCamera = Obj("UICamera", rig.transform).AddComponent<Camera>();
            // The UI camera is a child of the rig and has tracking switched off.
            uiCamera.gameObject.AddComponent<VRCameraTracked>().CamTracked = false;
            var hand = Obj("Hands", rig.transform);
            // Both lasers share this single Trigger action from the default action set.
            var trigger = Valve.VR.SteamVR_Input.GetBooleanAction("default", "Trigger");
            var cursors = new List<GameObject>();
            // The loop runs twice. The left controller sits at x -0.2 and the right at x 0.2, each
            // 0.3 below and 0.3 ahead of Hands. The cursor list therefore holds left, then right.
            foreach (var (side, source, x) in new[] { ("left", Valve.VR.SteamVR_Input_Sources.LeftHand, -0.2f), ("right", Valve.VR.SteamVR_Input_Sources.RightHand, 0.2f) })
            {
                var controller = Obj("Controller (" + side + ")", hand.transform);
                controller.transform.localPosition = new Vector3(x, -0.3f, 0.3f);
                controller.AddComponent<Valve.VR.SteamVR_Behaviour_Pose>().inputSource = source;
                // The cursor is created with no parent, as a root UI object, and each cursor is
                // referenced by its laser and by VRManager's cursor list.
                var cursor = Ui("Cursor (" + side + ")");
                cursor.AddComponent<Image>().color = Color.red;
                cursor.AddComponent<VRCursorState>();
                cursors.Add(cursor);
                var laser = controller.AddComponent<VRLaserPointer>();
                laser.uiCamera = uiCamera;
                // The mask 1 << 5 equals 32 and selects only layer 5. That is the layer Collide
                // gives to the bar buttons, slider, list and exit buttons, so the laser hits only
                // those colliders.
                laser.UILayer = 1 << 5;
                laser.interactWithUI = trigger;
                // Each laser gets its own material instance named Laser.
                laser.laserInfo = new VRLaserPointer.LaserInfo { cursor = cursor, laserMaterial = new Material { name = "Laser" } };
                controller.AddComponent<VRHand>();
                var model = Obj("Model", controller.transform);
                model.AddComponent<Valve.VR.SteamVR_RenderModel>();
                model.AddComponent<MeshRenderer>();
                Obj("Body", model.transform).AddComponent<MeshRenderer>();
                // The controller model draws on the Controller sorting layer.
                model.AddComponent<VRSortingLayer>().sortingLayerName = "Controller";
            }

            var vr = new GameObject("VRManager").AddComponent<VRManager>();
            // VRManager takes the CameraCommon added by Cameras, so cameraSetting must be the
            // object Cameras returned.
            vr.cameraCommon = cameraSetting.GetComponent<CameraCommon>();
            vr.cameraRig = rig;
            vr.Hand = hand;
            vr.uiCamera = uiCamera;
            vr.canvasList = canvases;
            vr.cursorList = cursors.ToArray();
            vr.vrInput = vr.gameObject.AddComponent<VRInput>();
            // The layout JSON travels as its own TextAsset. VRManager pairs its arrays with
            // canvasList by position.
            vr.jsonAsset = new TextAsset(CanvasLayout) { name = "VRDataConfig" };
            return vr;
        }

        /// <summary>A collider on the UI layer, sized as the element, for the laser to hit.</summary>
        static void Collide(GameObject go, float x, float y)
        {
            // Layer 5 is the one selected by the laser's UILayer mask in VrRig.
            go.layer = 5;
            ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
            // The collider takes its size from sizeDelta, so callers set sizeDelta before calling
            // Collide; the command buttons, slider and full-list scroll do so. The box is given a
            // depth of 1.
            var size = ((RectTransform)go.transform).sizeDelta;
            go.AddComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1);
        }

        /// <summary>The main camera and the CameraSetting object with its camera controllers and viewpoints.</summary>
        public static GameObject Cameras(TextAsset viewpoints, bool freeCamera)
        {
            // The MainCamera tag lets Camera.main find this camera.
            var main = new GameObject("Main Camera") { tag = "MainCamera" };
            main.AddComponent<Camera>();
            main.transform.position = new Vector3(0, 3, -10);

            var setting = new GameObject("CameraSetting");
            // useFreeCamera comes from the --free-camera option.
            setting.AddComponent<CameraCommon>().useFreeCamera = freeCamera;
            setting.AddComponent<FreeCameraController>();
            var orbit = setting.AddComponent<OrbitalCameraController>();
            // Both curves are linear from (0,0) to (1,1), so the output equals the input.
            orbit.zoomCurve = AnimationCurve.Linear(0, 0, 1, 1);
            var smooth = setting.AddComponent<CameraSmooth>();
            smooth.lerpCurve = AnimationCurve.Linear(0, 0, 1, 1);
            // OrbitalSetting is created first, as child 0, and IntroCamera second, as child 1.
            // GenericUI relies on that index, so the order of these children must not change.
            var orbitals = Obj("OrbitalSetting", setting.transform).AddComponent<OrbitalSetting>();
            orbitals.jsonAsset = viewpoints;

            var intro = Obj("IntroCamera", setting.transform).AddComponent<IntroCamera>();
            // The intro camera circles the point (0,1,0) at radius 10 and altitude 4, turning at
            // speed 20.
            intro.targetPos = new Vector3(0, 1, 0);
            intro.radius = 10;
            intro.altitude = 4;
            intro.rotSpeed = 20;
            intro.onInterrupted = new IntroCamera.ParamEvent();
            // When the intro is interrupted, the orbit controller and then the free controller are
            // notified. GenericUI later adds ModularGenericUI as a third listener.
            intro.onInterrupted.AddPersistentListener(orbit, "OnInterrupted");
            intro.onInterrupted.AddPersistentListener(setting.GetComponent<FreeCameraController>(), "OnInterrupted");
            return setting;
        }

        /// <summary>The model: one unit object per part, with a renderer, MeshAlpha, a box collider and an animation.</summary>
        public static List<Unit> Model(string name, params (string name, string key, int details)[] parts)
        {
            var root = new GameObject(name);
            // A single transparent material, white at alpha 0.25, is shared by every part's
            // MeshAlpha.
            var transparent = new Material { name = "Transparent", color = new Color(1, 1, 1, 0.25f) };
            var units = new List<Unit>();
            float y = 0;
            foreach (var (part, key, details) in parts)
            {
                var obj = Obj(part, root.transform);
                // y is increased before it is used, so the first part sits at 0.8, the second at
                // 1.6 and the third at 2.4, all under the root.
                obj.transform.localPosition = new Vector3(0, y += 0.8f, 0);
                obj.AddComponent<MeshRenderer>().material = new Material { name = part + "Material" };
                obj.AddComponent<MeshAlpha>().transparentMaterial = transparent;
                obj.AddComponent<BoxCollider>();
                obj.AddComponent<AnimationClipEvent>();
                // Each part gets a blank one-second clip, registered in its Animation under the
                // clip's own name.
                var clip = new AnimationClip { name = part + "Take", length = 1.0f };
                obj.AddComponent<Animation>().AddClip(clip, clip.name);
                units.Add(new Unit
                {
                    name = part, key = key, obj = obj, clip = clip,
                    details = Enumerable.Range(1, details).Select(i => Sprite(part + "Detail" + i, 400, 300)).ToArray(),
                });
            }
            return units;
        }

        /// <summary>One flow: FlowStart, then per unit its start, names, camera, highlight, animation, detail popup,
        /// delay, show / hide and async nodes, then FlowEnd.</summary>
        public static FlowStart Flow(FlowGraph graph, string flowName, UICommandState.ProcessState type, List<Unit> units, TextAsset viewpoints)
        {
            // Only Assemble counts as reverse; any other process state is built as a disassembly.
            bool reverse = type == UICommandState.ProcessState.Assemble;
            var start = graph.Add<FlowStart>();
            start.flowName = flowName;
            start.assemblyType = type;
            start.assembleName = reverse ? "ID_ASSEMBLE" : "ID_DISASSEMBLE";
            start.active = true;
            // visibleObjects follows this flow's order of units, and arraySize is kept equal to
            // its length.
            start.visibleObjects = units.Select(u => u.obj).ToArray();
            start.arraySize = units.Count;
            // last is the node the next part of the chain is added after; it moves forward as each
            // unit is built.
            Node last = start;
            string[] views = { "Front", "Side", "Top" };
            for (int i = 0; i < units.Count; i++)
            {
                var u = units[i];
                // Each Add is given the node it comes after. order is the position in this flow's
                // list, so in Assemble Shaft has order 0.
                var unit = graph.Add<UnitStart>(last);
                unit.unitName = u.key;
                unit.unitObject = u.obj;
                unit.aniClip = u.clip;
                unit.order = i;
                unit.reverseAnimation = reverse;
                unit.detailSprites = u.details;
                var name = graph.Add<UnitNameUpdate>(unit);
                name.unitName = u.key;
                var action = graph.Add<ActionStart>(name);
                action.actionName = reverse ? "Insert it" : "Unscrew the bolts";
                var camera = graph.Add<CameraDirecting>(action);
                camera.jsonAsset = viewpoints;
                // Viewpoints cycle with i % 3: unit 0 uses Front, 1 uses Side, 2 uses Top, and a
                // fourth would use Front again.
                camera.orbital = views[i % views.Length];
                // In assembly the part is shown right after the camera move and before it is
                // highlighted. The chain then continues from the ShowObject node instead of the
                // camera.
                if (reverse)
                {
                    var show = graph.Add<ShowObject>(camera);
                    show.target = u.obj;
                    camera = null;
                    last = show;
                }
                else last = camera;
                var highlight = graph.Add<HighlightUpdate>(last);
                highlight.target = u.obj;
                highlight.color = Color.green;
                // The highlight is green with a delay of 300. The TimeDelay of 500 and the hide
                // delay of 100 below are given the same way.
                highlight.delay = 300;
                var anim = graph.Add<AnimationUpdate>(highlight);
                anim.target = u.obj;
                anim.aniClip = u.clip;
                // Assemble plays the same clip as Disassemble, but reversed.
                anim.reverseAnimation = reverse;

                // Input-only nodes run beside the flow.
                var asyncNames = graph.Add<ActionNameUpdateAsync>(anim);
                // actionNames, timelines and delays are parallel arrays with one entry each. Here
                // the action-name key is shown at timeline "0.3" after a 0.3 delay.
                asyncNames.actionNames = new[] { reverse ? "ID_FASTEN" : "ID_LIFT" };
                asyncNames.timelines = new[] { "0.3" };
                asyncNames.delays = new[] { 0.3f };
                // Only the first unit of each flow gets the extra asynchronous move to the Top
                // viewpoint.
                if (i == 0)
                {
                    var asyncCamera = graph.Add<CameraDirectingAsync>(anim);
                    asyncCamera.jsonAsset = viewpoints;
                    asyncCamera.orbitals = new[] { "Top" };
                    asyncCamera.timelines = new[] { "0.2" };
                    asyncCamera.delays = new[] { 0.2f };
                }

                // The AnimationUpdate node branches here: the asynchronous nodes and this detail
                // popup all come after it, and the main chain continues through the popup.
                var detail = graph.Add<DetailPopupUpdate>(anim);
                detail.sprites = u.details;
                var next = graph.Add<ActionNameUpdate>(detail);
                next.actionName = reverse ? "Press it home" : "Pull it out";
                var wait = graph.Add<TimeDelay>(next);
                wait.delay = 500;
                last = wait;
                // Only disassembly hides the part. HideObjectAsync, with an empty list, branches
                // off the delay as well, but the chain continues from HideObject.
                if (!reverse)
                {
                    var hide = graph.Add<HideObject>(wait);
                    hide.target = u.obj;
                    hide.delay = 100;
                    var hideAsync = graph.Add<HideObjectAsync>(wait);
                    hideAsync.hiddenObjects = new GameObject[0];
                    last = hide;
                }
                // The action name is removed first and then the unit name. The next unit's
                // UnitStart is added after this UnitNameRemove.
                var removeAction = graph.Add<ActionNameRemove>(last);
                last = graph.Add<UnitNameRemove>(removeAction);
            }
            // With an empty unit list, FlowEnd follows FlowStart directly.
            graph.Add<FlowEnd>(last);
            return start;
        }

        /// <summary>
        /// Adds a 64 by 64 bar button together with its UICommandState. The position comes from how
        /// many states the list already holds: x = count × 80 − 320 at y −300, so the first button
        /// is at −320 and the ninth at 320. The list index always equals the call order.
        /// </summary>
        static Button CommandButton(UICommandState.UICommandType type, Transform parent, ModularGenericUI ui, string handler, int states, List<UICommandState> list)
        {
            var b = Button(type + "Button", parent);
            ((RectTransform)b.transform).sizeDelta = new Vector2(64, 64);
            Collide(b.gameObject, list.Count * 80 - 320, -300);
            // A click is relayed to the given ModularGenericUI handler, and hover feedback is
            // added alongside it.
            Relay(b.gameObject, "onPointerClick", ui, handler);
            HoverFeedback(b.gameObject);
            var state = new UICommandState
            {
                commandType = type, buttonUI = b, childs = new List<GameObject>(),
                sprites = Enumerable.Range(0, states).Select(i => Sprite(type + "_" + i, 64, 64)).ToList(),
            };
            list.Add(state);
            return b;
        }

        /// <summary>The control bar canvas with ModularGenericUI and its text, slider, full list, detail and exit parts.</summary>
        static GameObject GenericUI(GameObject cameraSetting)
        {
            var canvas = Ui("ControlCanvas");
            canvas.AddComponent<Canvas>();
            var ui = canvas.AddComponent<ModularGenericUI>();
            ui.fontStyleCaches = new List<FontStyleCache> { new FontStyleCache { font = new Font { name = "Sans" }, fontSize = 24, fontStyle = FontStyle.Bold } };
            ui.defaultTimeScale = 1f;

            var bar = Ui("CommandBar", canvas.transform);
            // The list must exist before the buttons are added, because CommandButton appends to
            // it.
            ui.commandStates = new List<UICommandState>();
            CommandButton(UICommandState.UICommandType.Process, bar.transform, ui, "OnClickProcess", 2, ui.commandStates);
            CommandButton(UICommandState.UICommandType.Control, bar.transform, ui, "OnClickControl", 2, ui.commandStates);
            CommandButton(UICommandState.UICommandType.Repeat, bar.transform, ui, "OnClickRepeatPlayback", 2, ui.commandStates);
            CommandButton(UICommandState.UICommandType.PlaybackSpeed, bar.transform, ui, "OnClickPlaybackSpeed", 3, ui.commandStates);
            var command = CommandButton(UICommandState.UICommandType.Command, bar.transform, ui, "OnClickCommand", 2, ui.commandStates);
            // Index 4 is the Command button, the fifth one added. Its "Menu" hint label is
            // registered as a child of that state.
            ui.commandStates[4].childs.Add(Label("CommandHint", command.transform, "Menu").gameObject);
            CommandButton(UICommandState.UICommandType.Sound, bar.transform, ui, "OnClickSound", 2, ui.commandStates);
            CommandButton(UICommandState.UICommandType.Detail, bar.transform, ui, "OnClickDetail", 2, ui.commandStates);
            // Index 6 is the Detail button, the seventh one added, which gets an extra DetailReady
            // sprite.
            ui.commandStates[6].appendSprite = Sprite("DetailReady", 64, 64);
            CommandButton(UICommandState.UICommandType.Information, bar.transform, ui, "OnClickInformation", 2, ui.commandStates);
            // Exit is given a single sprite state.
            CommandButton(UICommandState.UICommandType.Exit, bar.transform, ui, "OnClickExit", 1, ui.commandStates);

            // Texts, slider and full list.
            var info = new UITextInfo();
            ui.textInfo = info;
            info.backUI = Ui("InfoBack", canvas.transform).AddComponent<Image>();
            info.processUI = Label("ProcessText", canvas.transform);
            info.unitnameUI = Label("UnitText", canvas.transform);
            info.actionUI = Label("ActionText", canvas.transform);
            var sliderObject = Ui("Slider", canvas.transform);
            ((RectTransform)sliderObject.transform).sizeDelta = new Vector2(800, 20);
            info.slider = sliderObject.AddComponent<Slider>();
            // wholeNumbers restricts the slider to integer values.
            info.slider.wholeNumbers = true;
            Collide(sliderObject, 0, -220);
            Ui("Fill", sliderObject.transform).AddComponent<Image>();
            // Pointer events go through a PointerEvent relay and drag events through a DragEvent
            // relay. Both sit on the slider object and call ModularGenericUI handlers.
            foreach (var (ev, handler) in new[] { ("onPointerDown", "OnPointDownSlider"), ("onPointerUp", "OnPointUpSlider"), ("onPointerEnter", "OnPointEnterSlider"), ("onPointerExit", "OnPointExitSlider") })
                Relay(sliderObject, ev, ui, handler);
            foreach (var (field, handler) in new[] { ("onDrag", "OnDragSlider"), ("onBeginDrag", "OnBeginDragSlider"), ("onEndDrag", "OnEndDragSlider") })
                Relay<DragEvent>(sliderObject, field, ui, handler);
            info.slider.onValueChanged.AddPersistentListener(ui, "OnChangeSlider");

            var rulers = Ui("Rulers", sliderObject.transform).AddComponent<SliderEvent>();
            rulers.rectTransform = (RectTransform)sliderObject.transform;
            var ruler = Ui("Ruler");
            ruler.AddComponent<Image>();
            ruler.AddComponent<SliderRuler>();
            // The ruler template is a root object turned into a prefab for SliderEvent to copy.
            rulers.rulerPrefab = Engine.MakePrefab(ruler);
            ui.onRulerInitialized = new ModularGenericUI.ParamEvent_Int();
            // ModularGenericUI drives the rulers through these three events: initialized and
            // updated pass an int, and activated passes a bool.
            ui.onRulerInitialized.AddPersistentListener(rulers, "OnRulerInitialized");
            ui.onRulerUpdated = new ModularGenericUI.ParamEvent_Int();
            ui.onRulerUpdated.AddPersistentListener(rulers, "OnRulerUpdated");
            ui.onRulerActivated = new ModularGenericUI.ParamEvent_bool();
            ui.onRulerActivated.AddPersistentListener(rulers, "OnRulerActivated");

            info.fullListButton = Button("FullListButton", canvas.transform);
            Relay(info.fullListButton.gameObject, "onPointerClick", ui, "OnClickFullList");
            Collide(info.fullListButton.gameObject, 440, -220);
            // The full-list button has two sprites, closed and open, and its collider sits at
            // (440, −220).
            info.fullListSprites = new List<Sprite> { Sprite("FullListClosed", 32, 32), Sprite("FullListOpen", 32, 32) };
            info.fullListVerticalLine = Ui("FullListLine", canvas.transform).AddComponent<Image>();
            var fullCanvas = Ui("FullListCanvas", canvas.transform);
            // The full list has its own Canvas, which VrRig places as the second VR canvas.
            info.fullListCanvas = fullCanvas.AddComponent<Canvas>();
            var fullList = fullCanvas.AddComponent<FullListScrollableList>();
            info.fullListScrollableList = fullList;
            var fullScroll = Ui("FullListScroll", fullCanvas.transform);
            fullList.rcScroll = fullScroll.AddComponent<ScrollRect>();
            var viewport = Ui("Viewport", fullScroll.transform);
            viewport.transform.localPosition = new Vector3(0, 60, 0); // the view's top: the content starts there
            fullList.verticalLayoutGroup = Ui("Content", viewport.transform).AddComponent<VerticalLayoutGroup>();
            // The scroll content is the RectTransform of the layout group that holds the entries.
            fullList.rcScroll.content = (RectTransform)fullList.verticalLayoutGroup.transform;
            Relay(fullScroll, "onPointerDown", ui, "OnPointerDownScrollRect");
            ((RectTransform)fullScroll.transform).sizeDelta = new Vector2(300, 120);
            // The collider is sized 300 by 120 and placed at (440, 0), beside the list button.
            Collide(fullScroll, 440, 0);
            foreach (var (field, handler) in new[] { ("onBeginDrag", "OnBeginDragScrollRect"), ("onEndDrag", "OnEndDragScrollRect") })
                Relay<DragEvent>(fullScroll, field, ui, handler);
            var entry = Ui("FullListElement");
            ((RectTransform)entry.transform).sizeDelta = new Vector2(300, 60);
            var element = entry.AddComponent<FullListElement>();
            element.image = entry.AddComponent<Image>();
            element.textComponent = Label("Name", entry.transform);
            // The entry template relays its pointer events to its own FullListElement rather than
            // to ModularGenericUI. The template becomes the prefab for list rows.
            Relay(entry, "onPointerDown", element, "OnPointerDown");
            Relay(entry, "onPointerClick", element, "OnPointerClick");
            fullList.layoutElement = Engine.MakePrefab(entry);

            // Detail popup.
            var detail = new DetailPopupInfo();
            ui.detailPopupInfo = detail;
            var detailCanvas = Ui("DetailCanvas", canvas.transform);
            detail.canvas = detailCanvas.AddComponent<Canvas>();
            var detailScroll = Ui("DetailScroll", detailCanvas.transform);
            ((RectTransform)detailScroll.transform).sizeDelta = new Vector2(400, 300);
            detail.scrollRect = detailScroll.AddComponent<ScrollRect>();
            detail.content = Ui("Content", detailScroll.transform);
            detail.scrollRect.content = (RectTransform)detail.content.transform;
            detail.scrollbar = Ui("DetailScrollbar", detailCanvas.transform).AddComponent<Scrollbar>();
            detail.scrollbar.value = 1; // at the top
            detail.scrollbar.direction = Scrollbar.Direction.BottomToTop;
            // The scrollbar is separate from the scroll rect, and changes in its value are
            // reported to ModularGenericUI.
            detail.scrollbar.onValueChanged.AddPersistentListener(ui, "OnDetailScrollValueChanged");
            detail.detailContinued = Ui("DetailContinued", detailCanvas.transform).AddComponent<Image>();
            detail.detailContinued.sprite = Sprite("DetailContinued", 32, 32);
            // The close button calls the same handler as the bar's Detail button, but through the
            // Button's onClick rather than a relay.
            Button("DetailCloseButton", detailCanvas.transform, ui, "OnClickDetail");
            var slot = Ui("DetailSlot");
            slot.AddComponent<Image>();
            slot.AddComponent<ImageSlotHandler>();
            slot.AddComponent<LayoutElement>();
            // Each detail slot is a prefab with an Image, an ImageSlotHandler and a LayoutElement.
            detail.slotPrefab = Engine.MakePrefab(slot);

            // Exit popup.
            var exit = new ExitPopupInfo();
            ui.exitPopupInfo = exit;
            exit.canvas = Ui("ExitPopup", canvas.transform);
            exit.text_message = Label("Message", exit.canvas.transform);
            var handlers = new[] { ("ExitYesButton", "OnClickExitYes"), ("ExitCancelButton", "OnClickExitCancel"), ("LobbyButton", "OnChangeLobbyScene") };
            for (int i = 0; i < handlers.Length; i++)
            {
                var b = Button(handlers[i].Item1, exit.canvas.transform).gameObject;
                Relay(b, "onPointerClick", ui, handlers[i].Item2);
                // The three exit buttons get colliders at x −150, 0 and 150.
                Collide(b, i * 150 - 150, 0);
            }
            // ExitApplication receives the objects of all nine bar buttons, in bar order.
            canvas.AddComponent<ExitApplication>().uiElements.AddRange(ui.commandStates.Select(c => c.buttonUI.gameObject));

            // Child 1 of CameraSetting is the IntroCamera created by Cameras. ModularGenericUI
            // becomes its third interruption listener.
            cameraSetting.transform.GetChild(1).GetComponent<IntroCamera>().onInterrupted.AddPersistentListener(ui, "OnInterrupted");
            return canvas;
        }
    }
}
