/*
 * Tests the pump product scene's camera. Each test builds its own ClientRun and loads the scene.
 * It then drives the engine at a fixed 60 steps per second while feeding in simulated mouse
 * buttons, keys, the scroll axis and touches. Results are checked on the OrbitalCameraController's
 * yaw and pitch (orbitAngle x and y), distance, offset and target, and on the main camera's
 * transform. Open normally ends the intro camera with a one-frame left click, and Drag turns a
 * button press into a four-step mouse move. xUnit builds a new instance for every test and calls
 * Dispose afterwards, which shuts the run down.
 */
using System;
using ModularClient.Example;
using telnotia;
using UnityEngine;
using Xunit;

namespace ModularClient.Tests
{
    // E2, H1, H2, H4-H7 through the pump product scene's builder.
    public class CameraTests : IDisposable
    {
        /// <summary>
        /// Open fills these three fields, and every test calls it first; Dispose checks run for
        /// null so a test that failed before Open still cleans up.
        /// </summary>
        ClientRun run;
        OrbitalCameraController orbit;
        Transform cam;
        public void Dispose() => run?.Dispose();

        /// <summary>
        /// endIntro false leaves the intro camera running so a test can watch it; freeCamera picks
        /// the key-flown camera instead of the orbit one.
        /// </summary>
        void Open(bool endIntro = true, bool freeCamera = false)
        {
            run = new ClientRun();
            // Set before the scene loads so it is in place when the scene's objects are built.
            run.Settings.FreeCamera = freeCamera;
            Engine.LoadSceneNow(ProductScene.Pump);
            // Three frames run before the lookups below, so CameraSetting and the main camera are
            // expected to exist by then.
            Frames(3);
            orbit = GameObject.Find("CameraSetting").GetComponent<OrbitalCameraController>();
            cam = Camera.main.transform;
            // A press held for one frame, then a release and one more frame: the same click the
            // intro test sends by hand.
            if (endIntro) { Input.SetKey(KeyCode.Mouse0, true); Frames(1); Input.SetKey(KeyCode.Mouse0, false); Frames(1); }
        }

        /// <summary>
        /// Each step is 1/60 s, so 30 frames are half a second, 6 frames a tenth and 120 frames two
        /// seconds; the speed checks below rely on this.
        /// </summary>
        static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(1f / 60); }

        /// <summary>
        /// Button 0 is the left mouse button and 1 the right, via KeyCode.Mouse0 + button. The
        /// press frame happens at the start point, so it adds no movement; the four following
        /// frames each move a quarter of the way. The total mouse delta is therefore to minus from:
        /// from (100,100) to (120,100) gives 20 pixels.
        /// </summary>
        static void Drag(int button, Vector3 from, Vector3 to)
        {
            Input.MoveMouse(from);
            Input.SetKey(KeyCode.Mouse0 + button, true);
            Frames(1);
            for (int i = 1; i <= 4; i++) { Input.MoveMouse(Vector3.Lerp(from, to, i / 4f)); Frames(1); }
            Input.SetKey(KeyCode.Mouse0 + button, false);
            Frames(1);
        }

        [Fact]
        public void The_intro_circles_its_target_until_a_click_then_hands_its_pose_to_the_orbit_camera()
        {
            // The intro is left running here.
            Open(endIntro: false);
            var intro = GameObject.Find("IntroCamera").GetComponent<IntroCamera>();
            Vector3 before = cam.position;
            // Half a second of the intro. The camera must have moved while keeping its distance to
            // intro.targetPos to two decimals, which is what circling the target means.
            Frames(30);
            Assert.NotEqual(before, cam.position);
            Assert.Equal(Vector3.Distance(before, intro.targetPos), Vector3.Distance(cam.position, intro.targetPos), 2);
            Assert.Equal(0f, orbit.orbitAngle.x); // the orbit camera waits
            // The click hands the camera over within that same frame: the intro is disabled and
            // the orbit camera takes its distance, its yaw from the camera's y euler angle, and
            // its target.
            Input.SetKey(KeyCode.Mouse0, true);
            Frames(1);
            Input.SetKey(KeyCode.Mouse0, false);
            Assert.False(intro.enabled);
            Assert.Equal(Vector3.Distance(cam.position, intro.targetPos), orbit.distance, 1);
            Assert.Equal(cam.eulerAngles.y, orbit.orbitAngle.x, 0);
            Assert.Equal(intro.targetPos, orbit.targetPos);
            Frames(1);

            // A drag after the handover must now turn the orbit camera, proving it took over
            // input.
            float yaw = orbit.orbitAngle.x;
            Drag(0, new Vector3(10, 10, 0), new Vector3(50, 10, 0));
            Assert.NotEqual(yaw, orbit.orbitAngle.x);
        }

        [Fact]
        public void Handed_over_below_its_target_the_orbit_camera_keeps_looking_up()
        {
            Open(endIntro: false);
            var intro = GameObject.Find("IntroCamera").GetComponent<IntroCamera>();
            // The camera is placed 4 below and 10 in front of the target. The angle of that line
            // is atan(4/10) ≈ 21.8°, negative because it lies below, and it should survive the
            // handover.
            cam.position = intro.targetPos + new Vector3(0, -4, -10);
            Frames(2);
            Input.SetKey(KeyCode.Mouse0, true); Frames(1); Input.SetKey(KeyCode.Mouse0, false); Frames(1);
            Assert.Equal(-21.8f, orbit.orbitAngle.y, 0); // not clamped to straight down
            // A positive forward y means the camera still looks up at the target.
            Assert.True(cam.forward.y > 0);
        }

        [Fact]
        public void Mouse_left_drag_rotates_right_drag_pans_and_the_wheel_zooms_within_limits()
        {
            Open();
            float yaw = orbit.orbitAngle.x;
            // A 20-pixel horizontal left drag must add exactly 20 × rotSpeed to the yaw.
            Drag(0, new Vector3(100, 100, 0), new Vector3(120, 100, 0));
            Assert.Equal(yaw + 20 * orbit.rotSpeed, orbit.orbitAngle.x, 2);
            // An 1100-pixel drag downwards overshoots on purpose, so the pitch ends at the upper
            // limit rather than past it.
            Drag(0, new Vector3(100, 100, 0), new Vector3(100, -1000, 0));
            Frames(1);
            Assert.Equal(orbit.maxLimitY, orbit.orbitAngle.y, 2); // pitch clamps

            Vector3 offset = orbit.offset;
            // A 40-pixel right drag to the right must lower offset.x and leave offset.y unchanged,
            // so a horizontal pan stays horizontal.
            Drag(1, new Vector3(100, 100, 0), new Vector3(140, 100, 0));
            Assert.True(orbit.offset.x < offset.x);
            Assert.Equal(offset.y, orbit.offset.y, 3);

            float distance = orbit.distance;
            // A single frame with the wheel at 0.5 must bring the camera closer.
            Input.SetAxis("Mouse ScrollWheel", 0.5f);
            Frames(1);
            Assert.True(orbit.distance < distance);
            // A hundred frames of a large wheel value must not push the distance below
            // distanceMin, and they must bring it to within 1.
            for (int i = 0; i < 100; i++) { Input.SetAxis("Mouse ScrollWheel", 5f); Frames(1); }
            Assert.InRange(orbit.distance, orbit.distanceMin, 1f); // slows to a stop near the minimum
        }

        [Fact]
        public void One_finger_rotates_and_two_fingers_pinch_zoom()
        {
            Open();
            float yaw = orbit.orbitAngle.x;
            // One finger that begins and then moves 10 pixels turns the camera like a 10-pixel
            // mouse drag: 10 × rotSpeed.
            Input.SetTouch(0, new Vector2(100, 100), TouchPhase.Began); Frames(1);
            Input.SetTouch(0, new Vector2(110, 100), TouchPhase.Moved); Frames(1);
            Assert.Equal(yaw + 10 * orbit.rotSpeed, orbit.orbitAngle.x, 2);
            Frames(3); // the finger rests: no more turning
            Assert.Equal(yaw + 10 * orbit.rotSpeed, orbit.orbitAngle.x, 2);
            Input.SetTouch(0, new Vector2(110, 100), TouchPhase.Ended); Frames(1);

            float distance = orbit.distance;
            // Both fingers start 100 pixels apart, then move to 200 apart; the two frames that
            // follow must zoom in.
            Input.SetTouch(0, new Vector2(100, 100), TouchPhase.Began);
            Input.SetTouch(1, new Vector2(200, 100), TouchPhase.Began); Frames(1);
            Input.SetTouch(0, new Vector2(50, 100), TouchPhase.Moved);
            Input.SetTouch(1, new Vector2(250, 100), TouchPhase.Moved); Frames(2);
            Assert.True(orbit.distance < distance); // fingers apart: closer

            // Finger 0 makes one more move and is then lifted, leaving only finger 1 down.
            Input.SetTouch(0, new Vector2(40, 100), TouchPhase.Moved); Frames(1);
            Input.SetTouch(0, new Vector2(40, 100), TouchPhase.Ended); Frames(1);
            yaw = orbit.orbitAngle.x;
            Frames(3); // the second finger rests: the lifted one's last move is not replayed
            Assert.Equal(yaw, orbit.orbitAngle.x, 2);
        }

        [Fact]
        public void The_free_camera_flies_with_the_keys_and_looks_with_the_right_button_only_when_chosen()
        {
            // With FreeCamera set, the orbit controller must be off.
            Open(freeCamera: true);
            Assert.False(orbit.enabled);
            Vector3 start = cam.position;
            // Holding W for 30 frames (0.5 s) is expected to fly 5 units, which is 10 units per
            // second.
            Input.SetKey(KeyCode.W, true); Frames(30); Input.SetKey(KeyCode.W, false);
            Assert.Equal(10f * 0.5f, Vector3.Distance(start, cam.position), 1);
            start = cam.position;
            // Holding R for 6 frames (0.1 s) is expected to climb 1 unit, again 10 units per
            // second.
            Input.SetKey(KeyCode.R, true); Frames(6); Input.SetKey(KeyCode.R, false);
            Assert.Equal(start.y + 1f, cam.position.y, 2);

            Vector3 forward = cam.forward;
            // A 200-pixel right drag must change where the free camera looks.
            Drag(1, new Vector3(0, 0, 0), new Vector3(200, 0, 0));
            Assert.NotEqual(forward, cam.forward);
        }

        [Fact]
        public void The_orbit_camera_ignores_the_free_keys()
        {
            // In orbit mode the free controller must be disabled.
            Open();
            Assert.False(GameObject.Find("CameraSetting").GetComponent<FreeCameraController>().enabled);
            // A second of frames lets the camera settle first, so any later movement can only come
            // from the W key.
            Frames(60);
            Vector3 start = cam.position;
            Input.SetKey(KeyCode.W, true); Frames(10); Input.SetKey(KeyCode.W, false);
            Assert.Equal(start, cam.position);
        }

        [Fact]
        public void Directed_moves_reach_their_viewpoint_and_complete_when_the_move_ends()
        {
            Open();
            // The scene's DataHolder keeps the flow nodes. The first CameraDirecting node in its
            // list names the "Front" viewpoint.
            var holder = UnityEngine.Object.FindObjectOfType<DataHolder>();
            var directing = holder.nodes.Find(n => n is CameraDirecting) as CameraDirecting;
            Assert.Equal("Front", directing.orbital);
            // Process starts a smooth camera move at once. The move is complete only after
            // CameraSmooth turns off, with "Front" given as distance 8 and pitch 20.
            directing.Process();
            Assert.True(CameraSmooth.Instance.on);
            Assert.True(Host.RunUntil(() => directing.IsCompleted, 3));
            Assert.False(CameraSmooth.Instance.on);
            Assert.Equal(8f, orbit.distance, 1);
            Assert.Equal(20f, orbit.orbitAngle.y, 1);

            // The async variant is expected to wait before moving and then to reach "Top", checked
            // here as distance 10.
            var async = holder.nodes.Find(n => n is CameraDirectingAsync) as CameraDirectingAsync;
            Time.timeScale = 1; // its delays are in scaled time
            async.Process();
            // Three frames are 0.05 s, still inside the 0.2 s wait, so no move may have begun yet.
            Frames(3);
            Assert.False(CameraSmooth.Instance.on); // waits its 0.2 s
            Assert.True(Host.RunUntil(() => CameraSmooth.Instance.on, 3));
            Assert.True(Host.RunUntil(() => async.IsCompleted, 3));
            Assert.Equal(10f, orbit.distance, 1); // "Top"
        }

        [Fact]
        public void Focus_distance_and_the_ground_limit()
        {
            Open();
            // SetFocus sets the target and the distance together.
            orbit.SetFocus(new Vector3(1, 2, 3), 12);
            Assert.Equal(new Vector3(1, 2, 3), orbit.targetPos);
            Assert.Equal(12f, orbit.distance);
            // A value of 0.5 set with SetDistance must read back unchanged from GetDistanceRate.
            orbit.SetDistance(0.5f);
            Assert.Equal(0.5f, orbit.GetDistanceRate(), 3);
            orbit.SetFocus(Vector3.zero, 10);
            // With the target at y 0 and the ground limit at 0, a pitch of -30 would put the
            // camera below the ground. Turning the limit on must lift the pitch to about 0.
            orbit.orbitAngle = new Vector2(0, -30); // below the ground
            orbit.limitGroundY = 0;
            orbit.SetLimitGround(true);
            Assert.InRange(orbit.orbitAngle.y, -0.01f, 0.01f);
            // SetRotate(0, 10) must still leave the pitch at or above ground level.
            orbit.SetRotate(0, 10); // would look from below again
            Assert.True(orbit.orbitAngle.y >= -0.01f);
        }

        [Fact]
        public void Camera_mode_highlight_renderer_fog_skybox_and_floor_following()
        {
            Open();
            // These checks cover the render setup the scene's builder makes: the highlighting
            // renderer on the main camera, exponential fog, vSync off, an active Skybox and no
            // BackLight object.
            Assert.NotNull(Camera.main.GetComponent<HighlightingSystem.HighlightingRenderer>());
            Assert.True(RenderSettings.fog);
            Assert.Equal(FogMode.Exponential, RenderSettings.fogMode);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.True(GameObject.Find("Skybox").activeSelf);
            Assert.False(GameObject.Find("BackLight") != null);

            Vector3 start = cam.position;
            // The target moves 20 units along x while the distance stays the same. The 120 frames
            // (2 s) give the camera time to travel.
            orbit.SetFocus(new Vector3(20, 0, 0), orbit.distance);
            Frames(120);
            Vector3 moved = cam.position - start;
            // The floor stays at height 0 and must have shifted along x as far as the camera did,
            // to whole units.
            Vector3 floor = GameObject.Find("Floor").transform.position;
            Assert.Equal(0f, floor.y);
            Assert.Equal(moved.x, floor.x, 0); // follows the camera, a frame behind
        }
    }
}
