// Builder of the login scene (the first scene): the form wired to ModularClientStartup, the
// scene's sounds, the menu-server link, the TC6 overlay and the log switch.
using telnotia;
using UnityEngine;
using UnityEngine.EventSystems;
using static ModularClient.Example.SceneKit;

namespace ModularClient.Example
{
    public static class LoginScene
    {
        public const string Name = "ModularClientStartup";

        public static void Build(HostSettings settings)
        {
            // The EventSystem here is the EventSystem.current that Commands uses to build pointer
            // events.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var server = new GameObject("UXServerControl").AddComponent<UXServerControl>();
            server.serverIP = "127.0.0.1";
            // The menu server is reached on loopback at the configured menu port.
            server.serverPort = settings.MenuPort;

            new GameObject("TC6").AddComponent<ModularTC6>();
            new GameObject("LogControl").AddComponent<LogControl>().useLog = settings.UseLog;

            Sounds(new[] { ("intro", 30f), ("bgm", 60f) }, ("hover", 0.2f), ("click", 0.3f), ("ruler_snap", 0.2f), ("alarm", 1.0f));

            var canvas = Ui("LoginCanvas");
            canvas.AddComponent<Canvas>();
            var startup = canvas.AddComponent<ModularClientStartup>();
            // Offline runs read products from StreamingAssets.
            startup.useStreamingAssets = settings.Offline;

            startup.userIdInput = Input("IdInput", canvas.transform);
            // The ID text is the input's own text component, and pwInputField is the same field as
            // passwordInput.
            startup.userIdText = startup.userIdInput.textComponent;
            startup.passwordInput = Input("PasswordInput", canvas.transform);
            startup.pwInputField = startup.passwordInput;
            foreach (var field in new[] { startup.userIdInput, startup.passwordInput })
                Trigger(field.gameObject, EventTriggerType.PointerClick, startup, "OnInputFieldSound");

            // Each toggle calls its handler on change and gets a label child.
            startup.rememberToggle = Toggle("RememberToggle", canvas.transform, startup, "OnToggleRememberAccount");
            Label("Label", startup.rememberToggle.transform, "Remember ID / password");
            startup.useVRDevice = Toggle("UseVRToggle", canvas.transform, startup, "OnToggleUseVRDevice");
            Label("Label", startup.useVRDevice.transform, "Use VR device");

            startup.loginButton = Button("LoginButton", canvas.transform, startup, "OnClickLogin");
            Label("Label", startup.loginButton.transform, "Login");
            var newAccount = Button("NewAccountButton", canvas.transform, startup, "OnNewAccount");
            var exit = Button("ExitButton", canvas.transform, startup, "OnClickExit");
            Label("Label", exit.transform, "Exit");
            // All three buttons play the hover sound; only login and new account play the click
            // sound.
            foreach (var b in new[] { startup.loginButton, newAccount, exit })
                Trigger(b.gameObject, EventTriggerType.PointerEnter, startup, "OnHoverSound");
            foreach (var b in new[] { startup.loginButton, newAccount })
                Trigger(b.gameObject, EventTriggerType.PointerClick, startup, "OnClickSound");

            // The notice label starts empty and is held by ModularClientStartup.
            startup.notice = Label("Notice", canvas.transform);
        }
    }
}
