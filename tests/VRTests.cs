using System;
using System.Linq;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Valve.VR;
using Xunit;

namespace ModularClient.Tests
{
    // I1-I6 and H3 through the pump product scene's builder, with the SteamVR stand-in's actions.
    public class VRTests : IDisposable
    {
        ClientRun run;
        /// <summary>
        /// XRSettings.enabled is static state set during VR start-up, so it has to be cleared by
        /// hand.
        /// </summary>
        public void Dispose() { run?.Dispose(); XRSettings.enabled = false; }

        /// <summary>
        /// Looks up the named boolean action in the "default" action set.
        /// </summary>
        static SteamVR_Action_Boolean Action(string name) => SteamVR_Input.GetBooleanAction("default", name);
        static SteamVR_Action_Vector2 Pad => SteamVR_Input.GetVector2Action("default", "PadPosition");
        static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(1f / 60); }
        /// <summary>
        /// Found by name, so it is null in desktop mode.
        /// </summary>
        static GameObject Right => GameObject.Find("Controller (right)");

        void Open(bool useVR, string model, Action afterBuild = null)
        {
            run = new ClientRun();
            // The account flags are saved before Start so the run already has them when it starts.
            AccountRecord.useVRDeviceCheck = useVR;
            AccountRecord.rememberAccountCheck = false;
            AccountRecord.Save();
            run.Settings.VrModel = model;
            run.Start();
            // When a hook is given, the scene is registered again so the hook runs right after the
            // normal build and before the scene loads; the rig test uses this to unassign the
            // camera rig.
            if (afterBuild != null) Engine.RegisterScene(ProductScene.Pump, () => { ProductScene.Build(run.Settings); afterBuild(); });
            Engine.LoadSceneNow(ProductScene.Pump);
            Frames(3);
            // Past the intro: a mouse button on the desktop, a trigger in VR.
            Input.SetKey(KeyCode.Mouse0, true); Action("Trigger").SetState(SteamVR_Input_Sources.LeftHand, true); Frames(1);
            Input.SetKey(KeyCode.Mouse0, false); Action("Trigger").SetState(SteamVR_Input_Sources.LeftHand, false); Frames(1);
        }

        /// <summary>
        /// Pressing or releasing the right trigger is handled by the laser in the frame stepped
        /// here.
        /// </summary>
        static void Trigger(bool down) { Action("Trigger").SetState(SteamVR_Input_Sources.RightHand, down); Frames(1); }
        /// <summary>
        /// Points the right controller at the object's world position and steps one frame so the
        /// laser can update its hit.
        /// </summary>
        static void Aim(string target) { Right.transform.LookAt(GameObject.Find(target).transform.position); Frames(1); }

        /// <summary>
        /// The two desktop cases: VR off with a known headset, and VR on with an empty model.
        /// </summary>
        [Theory]
        [InlineData(false, "VIVE Pro")]
        [InlineData(true, "")]
        public void Desktop_when_use_VR_is_off_or_no_known_headset(bool useVR, string model)
        {
            Open(useVR, model);
            Assert.False(XRSettings.enabled);
            Assert.Equal(RenderMode.ScreenSpaceOverlay, GameObject.Find("ControlCanvas").GetComponent<Canvas>().renderMode);
            Assert.Null(GameObject.Find("[SteamVR]"));
            Assert.Null(GameObject.Find("Controller (right)"));
            Assert.Null(GameObject.Find("Cursor (right)"));
            // A culling mask of −1 means the camera renders every layer.
            Assert.Equal(-1, Camera.main.cullingMask);
            Assert.Same(Camera.main.transform, GameObject.Find("CameraSetting").GetComponent<CameraCommon>().mainCamera);
        }

        [Fact]
        public void VR_rig_with_world_space_canvases_laid_out_from_the_json_for_a_known_headset()
        {
            Open(true, "VIVE Pro Eye");
            Assert.True(XRSettings.enabled);
            // The model name "VIVE Pro Eye" selects the Vive device type.
            Assert.Equal(VRManager.DeviceType.Vive, VRManager.deviceType);
            var canvas = GameObject.Find("ControlCanvas");
            Assert.Equal(RenderMode.WorldSpace, canvas.GetComponent<Canvas>().renderMode);
            Assert.Equal("UICamera", canvas.transform.parent.name);
            // The control canvas hangs 2 units in front of the UI camera, at a scale of 0.002
            // world units per pixel.
            Assert.Equal(new Vector3(0, 0, 2), canvas.transform.localPosition);
            Assert.Equal(0.002f, canvas.transform.localScale.x, 5);
            Assert.Equal("[CameraRig]", Camera.main.transform.parent.name);
            // In VR the main camera sits under the camera rig and uses this exact culling mask.
            Assert.Equal(279, Camera.main.cullingMask);
            Assert.NotNull(GameObject.Find("Cursor (left)"));
            Assert.Equal("[CameraRig]", GameObject.Find("CameraSetting").GetComponent<CameraCommon>().mainCamera.name);
        }

        [Fact]
        public void A_rig_not_assigned_to_the_VR_manager_is_found_in_the_scene()
        {
            // The rig reference is cleared after the build, so the VR set-up has to find the rig
            // in the scene by itself.
            Open(true, "VIVE", () => UnityEngine.Object.FindObjectOfType<VRManager>().cameraRig = null);
            Assert.True(XRSettings.enabled);
            Assert.Equal("[CameraRig]", Camera.main.transform.parent.name);
            Assert.Equal(RenderMode.WorldSpace, GameObject.Find("ControlCanvas").GetComponent<Canvas>().renderMode);
        }

        [Fact]
        public void The_laser_hovers_presses_and_clicks_a_button_with_the_trigger()
        {
            Open(true, "VIVE");
            var cursor = GameObject.Find("Cursor (right)").GetComponent<Image>();
            Color idle = cursor.color;
            Aim("CommandButton");
            // The cursor turns green on hover and blue while pressed, then goes back to its idle
            // colour. Hovering also applies the button's 1.1 hover scale.
            Assert.Equal(Color.green, cursor.color);
            Assert.Equal(1.1f, GameObject.Find("CommandButton").transform.localScale.x, 3); // hover feedback
            Trigger(true);
            Assert.Equal(Color.blue, cursor.color);
            Trigger(false);
            Assert.Equal(idle, cursor.color);
            Assert.NotNull(GameObject.Find("ControlButton")); // the bar opened

            Aim("ControlButton");
            // Moving the aim away from the command button restores its scale to 1.
            Assert.Equal(1f, GameObject.Find("CommandButton").transform.localScale.x, 3);
            Trigger(true); Trigger(false);
            Assert.Equal(1f, Time.timeScale);
            // Pointing steeply upward hits nothing, and the cursor returns to idle.
            Right.transform.rotation = Quaternion.Euler(-80, 0, 0); // at the sky
            Frames(1);
            Assert.Equal(idle, cursor.color);

            // Counts pointer-down events on the control button, to show which presses reach it.
            var downs = GameObject.Find("ControlButton").AddComponent<DownCounter>();
            Aim("ControlButton"); Trigger(true);
            Right.transform.rotation = Quaternion.Euler(-80, 0, 0); Frames(1);
            // Pressing on the button, moving away and releasing must not click it. The next press
            // on empty space must not be sent to the button pressed earlier, so the count stays at
            // 1.
            Trigger(false); // released away from it: no click
            Trigger(true); Trigger(false); // a press on nothing reaches no earlier pressed control
            Assert.Equal(1, downs.downs);
        }

        sealed class DownCounter : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
        {
            /// <summary>
            /// Incremented once for each pointer-down event the button receives.
            /// </summary>
            public int downs;
            public void OnPointerDown(UnityEngine.EventSystems.PointerEventData e) => downs++;
        }

        [Fact]
        public void Dragging_the_slider_with_the_laser_jumps_the_flow()
        {
            Open(true, "VIVE");
            Aim("CommandButton"); Trigger(true); Trigger(false);
            var slider = GameObject.Find("Slider");
            // The drag starts 380 px left of the slider's centre, turned into world units through
            // the scales of every ancestor.
            Vector3 left = slider.transform.position + slider.transform.lossyScaleLeft(-380);
            Right.transform.LookAt(left); Frames(1);
            Trigger(true);
            // Over six frames the aim sweeps from −380 px to +150 px, and the release leaves the
            // slider on unit 2.
            for (int i = 1; i <= 6; i++) { Right.transform.LookAt(Vector3.Lerp(left, slider.transform.position + slider.transform.lossyScaleLeft(150), i / 6f)); Frames(1); }
            Trigger(false);
            var ui = UnityEngine.Object.FindObjectOfType<ModularGenericUI>();
            Assert.Equal(2f, ui.textInfo.slider.value);
            Assert.Equal("Drive shaft", ui.textInfo.unitnameUI.text);
        }

        [Fact]
        public void A_scroll_view_moves_with_the_laser_settles_back_and_the_entry_under_it_is_picked()
        {
            Open(true, "VIVE");
            Aim("CommandButton"); Trigger(true); Trigger(false);
            Aim("FullListButton"); Trigger(true); Trigger(false);
            Frames(2);
            var scroll = GameObject.Find("FullListScroll");
            var content = scroll.GetComponent<ScrollRect>().content;
            Vector3 top = scroll.transform.position;
            Right.transform.LookAt(top); Frames(1);
            Trigger(true);
            // Each frame raises the aim by 0.04 world units, ten times in all, dragging the
            // content upward while the trigger is held.
            for (int i = 1; i <= 10; i++) { Right.transform.LookAt(top + Vector3.up * 0.04f * i); Frames(1); }
            Assert.True(content.localPosition.y > 100f); // dragged past its end: 180 px of rows in a 120 px view
            Trigger(false);
            Host.Run(2f);
            // Once released, the content springs back to its limit: 180 px of rows in a 120 px
            // view allow at most 180 − 120 = 60 px.
            Assert.Equal(60f, content.localPosition.y, 0); // settled back at the last row

            // The entry under the laser is entered once and picked, and the flow jumps to it.
            int enters = 0;
            // Counts only the enter events whose target is a full-list entry.
            Right.GetComponent<VRLaserPointer>().PointerEnter += e => { if (e.target.GetComponent<FullListElement>() != null) enters++; };
            Right.transform.LookAt(UnityEngine.Object.FindObjectsOfType<FullListElement>()[1].transform.position); Frames(5);
            // Five frames of steady aim at the second entry must produce exactly one enter event.
            Assert.Equal(1, enters);
            Trigger(true); Trigger(false);
            // The trigger click on the second entry jumps the flow to Impeller.
            Assert.Equal("Impeller", UnityEngine.Object.FindObjectOfType<ModularGenericUI>().textInfo.unitnameUI.text);
        }

        [Fact]
        public void A_horizontal_list_narrower_than_its_view_springs_back_after_a_drag_to_the_left()
        {
            Open(true, "VIVE");
            // Builds a 300 px wide horizontal scroll view with one 100 px item, so its content is
            // narrower than the view.
            var view = SceneKit.Ui("Strip", GameObject.Find("UICamera").transform);
            ((RectTransform)view.transform).sizeDelta = new Vector2(300, 60);
            var scroll = view.AddComponent<ScrollRect>();
            scroll.vertical = false;
            scroll.content = (RectTransform)SceneKit.Ui("Content", view.transform).transform;
            ((RectTransform)SceneKit.Ui("Item", scroll.content).transform).sizeDelta = new Vector2(100, 60);
            view.AddComponent<VRDragSystem>();
            Frames(1);
            // The content is pushed 40 px to the left, and VRDragSystem must bring it back to 0
            // within 1 s.
            scroll.content.localPosition = new Vector3(-40, 0, 0);
            Host.Run(1f);
            Assert.Equal(0f, scroll.content.localPosition.x, 1);
        }

        [Fact]
        public void Canvases_are_ordered_nearest_on_top()
        {
            Open(true, "VIVE");
            var vr = UnityEngine.Object.FindObjectOfType<VRManager>();
            // The manager lists the scene's three canvases in this order before a fourth is added.
            Assert.Equal(new[] { "ControlCanvas", "FullListCanvas", "DetailCanvas" }, vr.canvasList.Select(c => c.name));
            vr.canvasList.Add(SceneKit.Ui("NearCanvas", GameObject.Find("UICamera").transform).AddComponent<Canvas>());
            var canvases = vr.canvasList.ToArray();
            // The canvases are placed at these distances in list order, so the added canvas ends
            // up the farthest.
            float[] distances = { 1, 3, 2, 4 };
            for (int i = 0; i < canvases.Length; i++)
            {
                canvases[i].gameObject.SetActive(true);
                canvases[i].transform.localPosition = new Vector3(0, 0, distances[i]);
            }
            Frames(1);
            // Sorting order rises as distance falls: 4 → 0, 3 → 1, 2 → 2 and 1 → 3, so the nearest
            // canvas draws on top.
            Assert.Equal(new[] { 3, 1, 2, 0 }, canvases.Select(c => c.sortingOrder));
        }

        [Fact]
        public void The_controller_model_moves_to_the_UI_layer_once_loaded_and_the_UI_camera_is_not_tracked()
        {
            Open(true, "VIVE");
            var model = Right.transform.GetChild(0);
            Frames(1);
            // One frame after loading, the model uses the "Controller" sorting layer and its child
            // is on layer 5, Unity's built-in UI layer. The component that made the change has
            // then disabled itself.
            Assert.Equal("Controller", model.GetComponent<MeshRenderer>().sortingLayerName);
            Assert.Equal(5, model.GetChild(0).gameObject.layer);
            Assert.False(model.GetComponent<VRSortingLayer>().enabled);
            // The UI camera is registered as untracked, so head tracking does not move it.
            Assert.Contains(GameObject.Find("UICamera").GetComponent<Camera>(), XRDevice.untracked);
        }

        [Fact]
        public void Key_queries_answer_per_hand_and_per_frame()
        {
            Open(true, "Oculus Rift S");
            // An Oculus model name selects the Oculus device type.
            Assert.Equal(VRManager.DeviceType.Oculus, VRManager.deviceType);
            var R = SteamVR_Input_Sources.RightHand; var L = SteamVR_Input_Sources.LeftHand;
            Action("PadTouch").SetState(R, true);
            Frames(1);
            Assert.True(VRInput.VRKeyDown(VRInput.VRKeyCode.PadTouch, R));
            Action("Grip").SetState(R, true);
            Frames(1);
            // A press reports Down on its own hand only, and only in the frame where the state
            // changes.
            Assert.True(VRInput.VRKeyDown(VRInput.VRKeyCode.Grip, R));
            Assert.False(VRInput.VRKeyDown(VRInput.VRKeyCode.Grip, L));
            Assert.True(VRInput.VRKeyState(VRInput.VRKeyCode.Grip, R));
            Frames(1);
            Assert.False(VRInput.VRKeyDown(VRInput.VRKeyCode.Grip, R));
            // One frame later Down is false, while State stays true for as long as the button is
            // held.
            Assert.True(VRInput.VRKeyState(VRInput.VRKeyCode.Grip, R));
            Action("Grip").SetState(R, false);
            Frames(1);
            // Releasing reports Up and clears State.
            Assert.True(VRInput.VRKeyUp(VRInput.VRKeyCode.Grip, R));
            Assert.False(VRInput.VRKeyState(VRInput.VRKeyCode.Grip, R));
            Pad.SetAxis(L, new Vector2(0.5f, -0.25f));
            // The pad position is read per hand: the other hand reads zero, and so does a key that
            // has no position.
            Assert.Equal(new Vector2(0.5f, -0.25f), VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition, L));
            Assert.Equal(Vector2.zero, VRInput.VRKeyPosition(VRInput.VRKeyCode.PadPosition, R));
            Assert.Equal(Vector2.zero, VRInput.VRKeyPosition(VRInput.VRKeyCode.Grip, L));
        }

        [Fact]
        public void Pads_rotate_and_pan_the_orbit_camera_and_grips_zoom()
        {
            Open(true, "VIVE");
            var orbit = GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>();
            var R = SteamVR_Input_Sources.RightHand; var L = SteamVR_Input_Sources.LeftHand;
            float yaw = orbit.orbitAngle.x;
            // The pad reads (0,0) when the touch begins, so the next reading counts as a move from
            // that point.
            Pad.SetAxis(R, new Vector2(0, 0));
            Action("PadTouch").SetState(R, true); Frames(1);
            Pad.SetAxis(R, new Vector2(0.1f, 0)); Frames(1);
            // The yaw grows by the pad's change times 100 times rotSpeed; a 0.1 move adds
            // 10·rotSpeed.
            Assert.Equal(yaw + 0.1f * 100 * orbit.rotSpeed, orbit.orbitAngle.x, 1);
            Action("PadTouch").SetState(R, false); Frames(1);

            float panX = orbit.offset.x;
            Pad.SetAxis(L, new Vector2(0, 0));
            Action("PadTouch").SetState(L, true); Frames(1);
            Pad.SetAxis(L, new Vector2(0.2f, 0)); Frames(1);
            // Moving the left pad to positive x pans the camera offset toward negative x.
            Assert.True(orbit.offset.x < panX);
            Action("PadTouch").SetState(L, false); Frames(1);

            float distance = orbit.distance;
            Action("Grip").SetState(R, true); Frames(5);
            // Holding the right grip for 5 frames brings the camera closer; holding the left grip
            // for 10 frames then moves it farther out than where it started.
            Assert.True(orbit.distance < distance);
            Action("Grip").SetState(R, false);
            Action("Grip").SetState(L, true); Frames(10);
            Assert.True(orbit.distance > distance);
            Action("Grip").SetState(L, false);
        }
    }

    /// <summary>
    /// Turns pixel offsets on a UI element into world-space points, used to aim the laser at places
    /// along the slider.
    /// </summary>
    static class TransformOffsets
    {
        /// <summary>A point x pixels right of an element's centre, in world units.</summary>
        public static Vector3 lossyScaleLeft(this Transform t, float x) => t.rotation * new Vector3(x * t.lossyScale(), 0, 0);
        /// <summary>
        /// Multiplies the x scales of the transform and every ancestor; for example, under a canvas
        /// of scale 0.002, −380 px becomes −0.76 world units.
        /// </summary>
        static float lossyScale(this Transform t) { float s = 1; for (var p = t; p != null; p = p.parent) s *= p.localScale.x; return s; }
    }
}
