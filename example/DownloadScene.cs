// Builder of the bundle download scene: slider, the four texts, and the error popup with its
// retry, lobby and cancel buttons.
using telnotia;
using UnityEngine;
using UnityEngine.UI;
using static ModularClient.Example.SceneKit;

namespace ModularClient.Example
{
    public static class DownloadScene
    {
        public const string Name = "ModularClientAssetDownload";

        public static void Build(HostSettings settings)
        {
            // The root canvas carries ModularClientAssetDownload, whose fields are filled from the
            // objects built below.
            var canvas = Ui("DownloadCanvas");
            canvas.AddComponent<Canvas>();
            var download = canvas.AddComponent<ModularClientAssetDownload>();
            download.downloadSlider = Ui("DownloadSlider", canvas.transform).AddComponent<Slider>();
            download.downloadFilename = Label("Filename", canvas.transform);
            download.downloadPercent = Label("Percent", canvas.transform);
            download.downloadTransferred = Label("Transferred", canvas.transform);
            download.downloadBytesDeco = Label("Bytes", canvas.transform);
            var cancel = Button("CancelButton", canvas.transform);
            // The cancel click reaches OnClickCancel through a pointer-click relay rather than a
            // Button listener.
            Relay(cancel.gameObject, "onPointerClick", download, "OnClickCancel");

            var popup = Ui("ErrorPopup", canvas.transform);
            // The popup's own Canvas becomes errorPopup. Its message and buttons are children, so
            // they show and hide with it.
            download.errorPopup = popup.AddComponent<Canvas>();
            Label("Message", popup.transform, "The download failed.");
            // Retry and lobby are wired to OnRetry and OnGotoLobby on the same download component.
            Button("RetryButton", popup.transform, download, "OnRetry");
            Button("LobbyButton", popup.transform, download, "OnGotoLobby");
        }
    }
}
