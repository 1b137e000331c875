// Stand-in for the game's "menu" scene file: its objects as the scene holds them.
using UnityEngine;

public static class MenuScene
{
    public static void Build()
    {
        SceneKit.Canvas();
        SceneKit.Obj("menu");
    }
}
