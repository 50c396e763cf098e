// Builder of the lobby scene: the product list with its element prefab, the detail image, the
// start / exit buttons relayed through PointerEvent, the exit popup, sounds and language pack.
using System.IO;
using System.Linq;
using telnotia;
using UnityEngine;
using UnityEngine.UI;
using static ModularClient.Example.SceneKit;

namespace ModularClient.Example
{
    public static class LobbyScene
    {
        public const string Name = "ModularClientLobby";

        public static void Build(HostSettings settings)
        {
            // The intro clip followed by three effect clips, each with its length in seconds.
            Sounds(new[] { ("intro", 30f) }, ("hover", 0.2f), ("click", 0.3f), ("alarm", 1.0f));

            Language("Lobby", "lobby_start,Start training\nlobby_exit,Exit program\n");

            var canvas = Ui("LobbyCanvas");
            canvas.AddComponent<Canvas>();
            var lobby = canvas.AddComponent<ModularClientLobby>();
            // The inspector's offline list: one entry per product folder shipped as StreamingAssets.
            if (Directory.Exists(Application.streamingAssetsPath))
                foreach (var dir in Directory.GetDirectories(Application.streamingAssetsPath).OrderBy(d => d))
                    lobby.products.Add(new ModularClientLobby.Product { desc = Path.GetFileName(dir), texture = Texture(Path.GetFileName(dir), 64, 48) });

            // The list sits on the canvas, with a vertical layout on its Content child for the
            // product elements.
            var list = Ui("ProductList", canvas.transform).AddComponent<ProductScrollableList>();
            lobby.productScrollableList = list;
            list.verticalLayoutGroup = Ui("Content", list.transform).AddComponent<VerticalLayoutGroup>();
            list.productDetailImage = Ui("ProductDetail", canvas.transform).AddComponent<Image>();

            // The element is built outside the canvas and becomes the list's prefab.
            var element = Ui("ProductElement");
            element.AddComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1f);
            element.AddComponent<LayoutElement>().preferredHeight = 60;
            var product = element.AddComponent<ProductElement>();
            product.textComponent = Label("Name", element.transform);
            // Clicking an element reaches ProductElement.OnClick; entering it plays the lobby's
            // hover sound.
            Relay(element, "onPointerClick", product, "OnClick");
            Relay(element, "onPointerEnter", lobby, "OnHoverSound");
            list.layoutElement = Engine.MakePrefab(element);

            var start = Button("StartButton", canvas.transform);
            Relay(start.gameObject, "onPointerClick", lobby, "OnStartDownload");
            var exit = Button("ExitButton", canvas.transform);
            // The exit button has two click relays: the click sound first, then OnExit.
            Relay(exit.gameObject, "onPointerClick", lobby, "OnClickSound");
            Relay(exit.gameObject, "onPointerClick", lobby, "OnExit");
            // Start and exit get the same treatment: hover sound, a language-keyed tooltip through
            // ChangeTextLanguage, and hover feedback.
            foreach (var (button, key) in new[] { (start, "lobby_start"), (exit, "lobby_exit") })
            {
                Relay(button.gameObject, "onPointerEnter", lobby, "OnHoverSound");
                var label = button.gameObject.AddComponent<ChangeTextLanguage>();
                label.textUI = Label("Tooltip", button.transform);
                label.text = key;
                HoverFeedback(button.gameObject);
            }

            var exitCanvas = Ui("ExitCanvas", canvas.transform);
            // The exit popup's Canvas is what the lobby shows for OnExit; OK and Cancel relay to
            // LobbyExitPopup.
            lobby.exitCanvas = exitCanvas.AddComponent<Canvas>();
            var popup = exitCanvas.AddComponent<LobbyExitPopup>();
            var quit = exitCanvas.AddComponent<ExitApplication>();
            Label("Question", exitCanvas.transform, "Do you want to exit?");
            var ok = Button("OkButton", exitCanvas.transform);
            Relay(ok.gameObject, "onPointerClick", popup, "OnOk");
            var cancel = Button("CancelButton", exitCanvas.transform);
            Relay(cancel.gameObject, "onPointerClick", popup, "OnCancel");
            foreach (var b in new[] { ok, cancel })
                Relay(b.gameObject, "onPointerClick", lobby, "OnClickSound");
            // ExitApplication is given the four buttons built in this scene.
            quit.uiElements.AddRange(new[] { start.gameObject, exit.gameObject, ok.gameObject, cancel.gameObject });
        }
    }
}
