// Stand-in for the game's "singleplayer" scene file: its objects as the scene holds them.
using UnityEngine;

public static class SinglePlayerScene
{
    public static void Build()
    {
        SceneKit.Canvas();
        SceneKit.Obj("singleplayer");
    }
}
