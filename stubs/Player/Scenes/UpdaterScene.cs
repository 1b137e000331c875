// Stand-in for the game's first scene file: the updater screen that checks the version, downloads new cards and starts the game.
using UnityEngine;
using UnityEngine.UI;

public static class UpdaterScene
{
    public static readonly string[] Languages = { "English", "Deutsch" };

    public static void Build()
    {
        SceneKit.CoreObjects();
        SceneKit.Obj<SteamToggle>("SteamToggle");
        SceneKit.MainCamera(new Vector3(0, 1, -10), Vector3.zero);
        var canvas = SceneKit.Canvas().transform;
        SceneKit.Image("Background", canvas, new Color(0.1f, 0.1f, 0.15f, 1));
        var updater = SceneKit.Obj<Updater>("Updater");

        SceneKit.Text("LanguageLabel", canvas, "", "language");
        updater.languageSelector = SceneKit.Dropdown("LanguageSelector", canvas, Languages, i => updater.updateLanguage());
        updater.text_label = SceneKit.Text("StatusText", canvas);

        var bar = SceneKit.Obj<LoadingBar>("ProgressBar", canvas);
        bar.loadingBar = SceneKit.Image("Bar", bar.transform, new Color(0.2f, 0.6f, 1, 1));
        bar.loadingBar.fillAmount = 0;
        bar.loadingPercentage = 0;
        bar.loadingText = SceneKit.Text("Progress", bar.transform);
        bar.gameObject.SetActive(false);
        updater.progressBar = bar;

        updater.startButton = SceneKit.Button("StartButton", canvas, "", updater.StartGame, "start");
        updater.startButton.interactable = false;

        var panel = SceneKit.Panel("ConfirmDownloadPanel", canvas, false);
        SceneKit.Text("Message", panel.transform);
        SceneKit.Button("DownloadButton", panel.transform, "", updater.StartDownload, "download");
        SceneKit.Button("CancelButton", panel.transform, "", updater.AbortDownload, "cancel");
        updater.confirmDownloadPanel = panel.transform;
    }
}
