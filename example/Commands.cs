// The user's devices, as typed lines: click, hover, type, key, wait, show, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ModularClient.Example
{
    /// <summary>
    /// Turns one typed line into simulated input on the running scene. It resolves objects by name
    /// or by label text, sends pointer events through ExecuteEvents, and sets keys, axes, touches
    /// and VR actions on Input. After each command it runs enough frames that the scene reacts
    /// before the next line is read.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Printed when the first word matches no command, including a misspelt one.
        /// </summary>
        public const string Help =
            "commands: click <object> | hover <object> | type <object> <text> | drag <slider> <value> | mouse <0|1|2> down|up | move <x> <y> | scroll <amount> | touch <finger> <x> <y> down|move|up | hold <KeyCode> | release <KeyCode> | camera | vr <hand> trigger|grip|menu|padtouch down|up | vr <hand> pad <x> <y> | aim <hand> <object> | key <KeyCode>[+<KeyCode>...] | wait <seconds> | show | quit";

        /// <summary>Carries out one command line; false when the user quits.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            // The line splits into at most three words: the command, its first argument, and the
            // rest kept whole. So "type NameInput hello world" gives words[2] = "hello world".
            // Repeated spaces between the first words leave no empty entries.
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // A blank or all-space line does nothing and keeps the session going.
            if (words.Length == 0) return true;
            // A missing argument becomes "" so every case below can pass it on without checking
            // the length.
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                // Target looks the object up, acts on it, then runs 0.1 s of frames.
                case "click": return Target(arg, output, go => Click(go));
                case "hover": return Target(arg, output, go => Hover(go));
                case "type":
                    return Target(arg, output, go =>
                    {
                        // The text is assigned in one step rather than typed key by key; with no
                        // third word the field is cleared.
                        var field = go.GetComponent<InputField>();
                        field.Select();
                        field.text = words.Length > 2 ? words[2] : "";
                    });
                case "drag":
                    // The value is parsed with the invariant culture, so "0.5" reads the same on
                    // any machine; a missing value drags to 0.
                    return Target(arg, output, go => Drag(go, float.Parse(words.Length > 2 ? words[2] : "0", CultureInfo.InvariantCulture)));
                case "mouse": // mouse <0|1|2> down|up
                    // Mouse0 + n gives Mouse0, Mouse1 or Mouse2 for 0, 1 or 2. Any third word
                    // other than "down", or none, releases the button. The 0.05 s of frames lets
                    // the scene see the change.
                    Input.SetKey(KeyCode.Mouse0 + int.Parse(arg), words.Length > 2 && words[2] == "down");
                    Host.Run(0.05f);
                    return true;
                case "move": // move <x> <y>: the pointer moves there over a few frames
                    Move(Num(arg), Num(words.Length > 2 ? words[2] : "0"));
                    return true;
                case "scroll":
                    // The wheel axis is set, then a few frames run so scripts reading it in Update
                    // see the amount.
                    Input.SetAxis("Mouse ScrollWheel", Num(arg));
                    Host.Run(0.05f);
                    return true;
                case "touch": // touch <finger> <x> <y> down|move|up
                    {
                        // The argument and the rest are joined and split again into finger, x, y
                        // and phase, so "touch 0 100 200 down" gives ["0","100","200","down"]. Any
                        // phase word other than down or up counts as Moved.
                        string[] t = (arg + " " + (words.Length > 2 ? words[2] : "")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        var phase = t[3] == "down" ? TouchPhase.Began : t[3] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
                        Input.SetTouch(int.Parse(t[0]), new Vector2(Num(t[1]), Num(t[2])), phase);
                        Host.Run(0.05f);
                        return true;
                    }
                // Hold leaves the key down across later commands until a release. Key names match
                // case-insensitively, so "space" finds Space. No frames run until the next
                // command.
                case "hold": Input.SetKey(Enum.Parse<KeyCode>(arg, true), true); return true;
                case "release": Input.SetKey(Enum.Parse<KeyCode>(arg, true), false); Host.Run(0.05f); return true;
                case "camera":
                    {
                        // Only Camera.main is reported, the camera tagged MainCamera.
                        var cam = Camera.main.transform;
                        output.WriteLine($"  camera at {cam.position}, looking {cam.forward}");
                        return true;
                    }
                case "vr": // vr <left|right> trigger|grip|menu|padtouch down|up, or vr <hand> pad <x> <y>
                    {
                        // The same regrouping as touch: "vr left grip down" gives
                        // ["left","grip","down"]. Any hand word other than "left" selects the
                        // right hand.
                        string[] t = (arg + " " + (words.Length > 2 ? words[2] : "")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        var hand = t[0] == "left" ? Valve.VR.SteamVR_Input_Sources.LeftHand : Valve.VR.SteamVR_Input_Sources.RightHand;
                        if (t[1] == "pad")
                            Valve.VR.SteamVR_Input.GetVector2Action("default", "PadPosition").SetAxis(hand, new Vector2(Num(t[2]), Num(t[3])));
                        else
                        {
                            // "padtouch" maps to PadTouch; any other word gets its first letter
                            // upper-cased, so "trigger" becomes Trigger and "menu" becomes Menu.
                            // The state is true only for "down".
                            string action = t[1] == "padtouch" ? "PadTouch" : char.ToUpper(t[1][0]) + t[1].Substring(1);
                            Valve.VR.SteamVR_Input.GetBooleanAction("default", action).SetState(hand, t[2] == "down");
                        }
                        Host.Run(0.05f);
                        return true;
                    }
                case "aim": // aim <left|right> <object>: points that controller at the object
                    {
                        // At most two parts, so the object name may contain spaces: "aim right
                        // Start Button" gives ["right","Start Button"]. The controller must be
                        // named "Controller (right)".
                        string[] t = (arg + " " + (words.Length > 2 ? words[2] : "")).Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                        var controller = GameObject.Find("Controller (" + t[0] + ")");
                        // Unlike Find, a labelled control is tried before an object of that name.
                        var target = t.Length > 1 ? Labelled(t[1]) ?? GameObject.Find(t[1]) : null;
                        if (controller == null || target == null) output.WriteLine("no controller or target to aim at");
                        else controller.transform.LookAt(target.transform.position);
                        Host.Run(0.05f);
                        return true;
                    }
                // "LeftControl+A" presses both keys in the same frame; each name is parsed
                // case-insensitively.
                case "key": Key(arg.Split('+').Select(k => Enum.Parse<KeyCode>(k, true)).ToArray()); return true;
                // Runs real-time frames for that many seconds; Host.Run stops early if the program
                // quits.
                case "wait": Host.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return true;
                case "show": Show(output); return true;
                // The only case that returns false, ending the command loop.
                case "quit": return false;
                default: output.WriteLine(Help); return true;
            }
        }

        /// <summary>
        /// A name that matches nothing is reported, yet frames still run and true is returned, so a
        /// missed name never ends the session.
        /// </summary>
        static bool Target(string name, TextWriter output, Action<GameObject> act)
        {
            var go = Find(name);
            if (go == null) output.WriteLine("no active object named '" + name + "'");
            else act(go);
            Host.Run(0.1f);
            return true;
        }

        /// <summary>An active object by name, else the control whose label shows that text.</summary>
        public static GameObject Find(string name) => GameObject.Find(name) ?? Labelled(name);

        /// <summary>The control (an object taking pointer events) whose label shows that text.</summary>
        static GameObject Labelled(string text) =>
            UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.text == text && t.transform.parent?.GetComponent<IEventSystemHandler>() != null)?.transform.parent.gameObject;

        /// <summary>
        /// Each call builds a fresh event, with the target as both entered and pressed object. Its
        /// pointer position is the object's transform position.
        /// </summary>
        static PointerEventData Pointer(GameObject go) =>
            new PointerEventData(EventSystem.current) { pointerEnter = go, pointerPress = go, position = go.transform.position };

        /// <summary>The object the pointer rests on since a hover command.</summary>
        static GameObject hovered;

        /// <summary>The pointer goes to the object: it leaves the one it rested on, if another; true if it was already there.</summary>
        static bool PointTo(GameObject go)
        {
            // True when the last hover left the pointer on this same object.
            bool there = hovered == go;
            // The previous object gets pointer exit only when the pointer moves to a different
            // one.
            if (!there && hovered != null) ExecuteEvents.Execute(hovered, Pointer(hovered), ExecuteEvents.pointerExitHandler);
            // Cleared in every case. Hover sets it again afterwards, while Click and Drag send
            // their own exit at the end and leave it empty.
            hovered = null;
            return there;
        }

        /// <summary>Pointer enter, down, up, click and exit, as the event system delivers them.</summary>
        public static void Click(GameObject go)
        {
            var e = Pointer(go);
            // Enter is skipped when a hover already put the pointer here, so the object doesn't
            // see a second enter.
            if (!PointTo(go)) ExecuteEvents.Execute(go, e, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerClickHandler);
            // The exit ends the click, so the object is not left in a hovered state.
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerExitHandler);
        }

        /// <summary>
        /// Numbers always use a dot as the decimal separator, whatever the machine's culture.
        /// </summary>
        static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Moves the mouse pointer to (x, y) in five steps, one frame each.</summary>
        public static void Move(float x, float y)
        {
            // The path starts at the current mouse position; z stays 0.
            Vector3 from = Input.mousePosition, to = new Vector3(x, y, 0);
            for (int i = 1; i <= 5; i++)
            {
                // i / 5f gives 0.2, 0.4 … 1.0. From (0,0) to (100,50) the pointer visits (20,10),
                // (40,20) … (100,50), so the last step lands exactly on the target.
                Input.MoveMouse(Vector3.Lerp(from, to, i / 5f));
                // Each step is one fixed 1/60 s frame, without the real-time sleep Host.Run adds.
                Engine.Step(Host.FrameSeconds);
            }
        }

        /// <summary>Moves a slider or scrollbar to the value through pointer down, begin drag, drag, end drag and up.</summary>
        public static void Drag(GameObject go, float value)
        {
            var e = Pointer(go);
            // Drag handlers read pointerDrag to know which object is being dragged.
            e.pointerDrag = go;
            if (!PointTo(go)) ExecuteEvents.Execute(go, e, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerDownHandler);
            // One frame between press and begin drag, so scripts see the pointer down on its own.
            Engine.Step(Host.FrameSeconds);
            e.dragging = true;
            ExecuteEvents.Execute(go, e, ExecuteEvents.beginDragHandler);
            // The value is set directly on a Slider if there is one, else on a Scrollbar. The
            // events around it are for listeners that react to dragging.
            if (go.GetComponent<Slider>() is Slider slider) slider.value = value;
            else go.GetComponent<Scrollbar>().value = value;
            ExecuteEvents.Execute(go, e, ExecuteEvents.dragHandler);
            // A frame lets the new value and the drag event take effect before the drag ends.
            Engine.Step(Host.FrameSeconds);
            ExecuteEvents.Execute(go, e, ExecuteEvents.endDragHandler);
            // Dragging is cleared before pointer up, as the event system does when a drag
            // finishes.
            e.dragging = false;
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(go, e, ExecuteEvents.pointerExitHandler);
        }

        /// <summary>Pointer enter; the pointer rests there until a pointer command goes elsewhere.</summary>
        public static void Hover(GameObject go)
        {
            // A second hover on the same object sends no further enter.
            if (!PointTo(go)) ExecuteEvents.Execute(go, Pointer(go), ExecuteEvents.pointerEnterHandler);
            // Set after PointTo cleared it; the next pointer command on another object sends this
            // one its exit.
            hovered = go;
        }

        /// <summary>Presses the keys together for one frame, then releases them.</summary>
        public static void Key(params KeyCode[] keys)
        {
            // All keys go down together for one frame, then all come up. The second step lets the
            // release be seen before the next command.
            foreach (var k in keys) Input.SetKey(k, true);
            Engine.Step(Host.FrameSeconds);
            foreach (var k in keys) Input.SetKey(k, false);
            Engine.Step(Host.FrameSeconds);
        }

        /// <summary>Prints the scene's active texts and widget states, the overlays and the sound.</summary>
        public static void Show(TextWriter output)
        {
            output.WriteLine("== scene " + Engine.ActiveScene);
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
                if (t.text.Length > 0 && t.GetComponentInParent<InputField>() == null) output.WriteLine($"  {t.transform.parent?.name}/{t.name}: {t.text}");
            foreach (var f in UnityEngine.Object.FindObjectsOfType<InputField>())
                output.WriteLine($"  {f.name}: [{f.text}]" + (f.isFocused ? " (focused)" : ""));
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Toggle>())
                output.WriteLine($"  {t.name}: " + (t.isOn ? "on" : "off"));
            foreach (var s in UnityEngine.Object.FindObjectsOfType<Slider>())
                output.WriteLine($"  {s.name}: {s.value.ToString(CultureInfo.InvariantCulture)} / {s.maxValue.ToString(CultureInfo.InvariantCulture)}");
            foreach (var s in UnityEngine.Object.FindObjectsOfType<Scrollbar>())
                output.WriteLine($"  {s.name}: {s.value.ToString(CultureInfo.InvariantCulture)}");
            // Only enabled images that have a sprite, with the sprite's size in pixels.
            foreach (var i in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.sprite != null && i.enabled))
                output.WriteLine($"  {i.name}: image {i.sprite.name} {i.sprite.rect.width}x{i.sprite.rect.height}");
            // Only highlighters that are currently flashing are listed.
            foreach (var h in UnityEngine.Object.FindObjectsOfType<HighlightingSystem.Highlighter>().Where(h => h.flashing))
                output.WriteLine($"  highlight: {h.name} flashing");
            // The x scale shows any hover feedback that enlarges the object.
            if (hovered != null) output.WriteLine($"  pointer over: {hovered.name} (scale {hovered.transform.localScale.x.ToString(CultureInfo.InvariantCulture)})");
            var marks = UnityEngine.Object.FindObjectsOfType<telnotia.SliderRuler>();
            // One mark per SliderRuler, in the order the objects are found: "[|]" for a mark
            // scaled above 1, "|" otherwise.
            if (marks.Length > 0) output.WriteLine("  ruler: " + string.Join(" ", marks.Select(m => m.transform.localScale.x > 1 ? "[|]" : "|")));
            foreach (var text in GUI.drawn.Where(d => d.Length > 0)) output.WriteLine("  overlay: " + text);
            // Render models and canvas sorting are printed only while the VR runtime is enabled.
            if (UnityEngine.XR.XRSettings.enabled)
            {
                foreach (var m in UnityEngine.Object.FindObjectsOfType<Valve.VR.SteamVR_RenderModel>())
                    output.WriteLine($"  {m.transform.parent.name} model: sorting layer {m.GetComponent<Renderer>().sortingLayerName}");
                // Without a VRManager the empty list prints nothing.
                foreach (var c in UnityEngine.Object.FindObjectOfType<telnotia.VRManager>()?.canvasList ?? new System.Collections.Generic.List<Canvas>())
                    output.WriteLine($"  {c.name}: sorting order {c.sortingOrder}" + (c.gameObject.activeSelf ? "" : " (hidden)"));
            }
            foreach (var a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                output.WriteLine($"  sound: music {(a.isPlaying && a.clip != null ? a.clip.name : "-")}, effects [{string.Join(", ", a.oneShots.Select(o => o.clip.name))}]");
        }
    }
}
