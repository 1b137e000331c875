// Stand-in for the game's first scene file: the updater screen that checks the version, downloads new cards and starts the game.
using UnityEngine;
using UnityEngine.UI;
using K = SceneKit;

public static class UpdaterScene
{
    public static void Build()
    {
        K.CoreObjects();
        K.Obj<SteamToggle>("SteamToggle");
        K.MainCamera(new Vector3(0, 1, -10), Vector3.zero);
        var canvas = K.Canvas().transform;
        K.Image("Background", canvas, new Color(0.1f, 0.1f, 0.15f, 1));
        var updater = K.Obj<Updater>("Updater");

        K.Text("LanguageLabel", canvas, "", "language");
        updater.languageSelector = K.Dropdown("LanguageSelector", canvas, new[] { "English", "Deutsch" }, i => updater.updateLanguage());
        updater.text_label = K.Text("StatusText", canvas);

        var bar = K.Obj<LoadingBar>("ProgressBar", canvas);
        bar.loadingBar = K.Image("Bar", bar.transform, new Color(0.2f, 0.6f, 1, 1));
        bar.loadingBar.fillAmount = 0;
        bar.loadingPercentage = 0;
        bar.loadingText = K.Text("Progress", bar.transform);
        bar.gameObject.SetActive(false);
        updater.progressBar = bar;

        updater.startButton = K.Button("StartButton", canvas, "", updater.StartGame, "start");
        updater.startButton.interactable = false;

        var panel = K.Panel("ConfirmDownloadPanel", canvas, false);
        K.Text("Message", panel.transform);
        K.Button("DownloadButton", panel.transform, "", updater.StartDownload, "download");
        K.Button("CancelButton", panel.transform, "", updater.AbortDownload, "cancel");
        updater.confirmDownloadPanel = panel.transform;
    }
}
