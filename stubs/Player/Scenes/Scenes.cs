// Stand-in for the Unity player's build settings: the scenes the scripts load, each with its builder.
using UnityEngine;

public static class Scenes
{
    public static void RegisterAll()
    {
        PlayerLoop.RegisterScene(PlayerHost.FirstScene, UpdaterScene.Build);
        PlayerLoop.RegisterScene("intro", IntroScene.Build);
        PlayerLoop.RegisterScene("revolution", RevolutionScene.Build);
        PlayerLoop.RegisterScene("menu", MenuScene.Build);
        PlayerLoop.RegisterScene("singleplayer", SinglePlayerScene.Build);
        PlayerLoop.RegisterScene("game", GameScene.Build);
        PlayerLoop.RegisterScene("mapeditor", MapEditorScene.Build);
        PlayerLoop.RegisterScene("tutorial", () => { });
        PlayerLoop.RegisterScene("development", () => { });
        // The spinning wheel CustomSceneManager puts on its loading screen.
        Resources.Register("LoadingIndicator", SceneKit.Prefab("LoadingIndicator", typeof(UnityEngine.UI.Image), typeof(LoadingIndicator)));
    }
}
