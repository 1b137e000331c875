// Stand-in for the game's "intro" scene file: the logo that fades in and out, with its sound, before the menu.
using UnityEngine;
using K = SceneKit;

public static class IntroScene
{
    public static void Build()
    {
        K.MainCamera(new Vector3(0, 1, -10), Vector3.zero);
        var sound = K.Obj<AudioSource>("Sound");
        sound.playOnAwake = true;
        sound.Play();
        var canvas = K.Canvas().transform;
        K.Image("Background", canvas, Color.black);
        var logo = K.Image("IntroTexture", canvas, new Color(1, 1, 1, 0));
        K.Obj<Intro>("Intro").IntroTexture = logo;
    }
}
