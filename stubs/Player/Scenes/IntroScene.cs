// Stand-in for the game's "intro" scene file: the logo that fades in and out, with its sound, before the menu.
using UnityEngine;

public static class IntroScene
{
    public static void Build()
    {
        SceneKit.MainCamera(new Vector3(0, 1, -10), Vector3.zero);
        var sound = SceneKit.Obj<AudioSource>("Sound");
        sound.playOnAwake = true;
        sound.Play();
        var canvas = SceneKit.Canvas().transform;
        SceneKit.Image("Background", canvas, Color.black);
        var logo = SceneKit.Image("IntroTexture", canvas, new Color(1, 1, 1, 0));
        SceneKit.Obj<Intro>("Intro").IntroTexture = logo;
    }
}
