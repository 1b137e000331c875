// Stand-in for the game's "mapeditor" scene file: its objects as the scene holds them.
using UnityEngine;

public static class MapEditorScene
{
    public static void Build()
    {
        SceneKit.Canvas();
        SceneKit.Obj("mapeditor");
    }
}
