// Stand-in for the Unity player's build settings: the scenes the scripts load, each with its builder.
using UnityEngine;

public static class Scenes
{
    public static void RegisterAll()
    {
        PlayerLoop.RegisterScene(PlayerHost.FirstScene, SceneKit.Scene(UpdaterScene.Build));
        PlayerLoop.RegisterScene("intro", SceneKit.Scene(IntroScene.Build));
        PlayerLoop.RegisterScene("revolution", SceneKit.Scene(RevolutionScene.Build));
        PlayerLoop.RegisterScene("menu", SceneKit.Scene(MenuScene.Build));
        PlayerLoop.RegisterScene("singleplayer", SceneKit.Scene(SinglePlayerScene.Build));
        PlayerLoop.RegisterScene("game", SceneKit.Scene(GameScene.Build));
        PlayerLoop.RegisterScene("mapeditor", SceneKit.Scene(MapEditorScene.Build));
        PlayerLoop.RegisterScene("tutorial", () => { });
        PlayerLoop.RegisterScene("development", () => { });
        Resources.Register("LoadingIndicator", LoadingIndicatorPrefab());
    }

    // The spinning wheel CustomSceneManager puts on its loading screen.
    static GameObject LoadingIndicatorPrefab()
    {
        var go = SceneKit.Prefab("LoadingIndicator");
        SceneKit.Add<UnityEngine.UI.Image>(go);
        go.AddComponent<LoadingIndicator>();
        return go;
    }
}
