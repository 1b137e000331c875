// Stand-in for the game's "game" scene file: its objects as the scene holds them.
using UnityEngine;

public static class GameScene
{
    public static void Build()
    {
        SceneKit.Canvas();
        SceneKit.Obj("game");
    }
}
