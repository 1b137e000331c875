// Stand-in for the game's "revolution" scene file: the story screen shown on the first start, with its volume slider.
using UnityEngine;
using K = SceneKit;

public static class RevolutionScene
{
    public static void Build()
    {
        K.MainCamera(new Vector3(0, 1, -10), Vector3.zero);
        K.Obj<AudioSource>("Sound").playOnAwake = false;
        var canvas = K.Canvas().transform;
        K.Image("Background", canvas, Color.black);
        var intro = K.Obj<SoundIntro>("SoundIntro");
        intro.IntroTexture = K.Image("IntroTexture", canvas, new Color(1, 1, 1, 0));
        K.Text("Story", canvas, "", "revolution_text");
        K.Text("VolumeLabel", canvas, "", "volume");
        var volume = K.Slider("Volume", canvas, 0, 100, Userdata.current.volume_music);
        volume.wholeNumbers = true;
        volume.onValueChanged.AddListener(v => intro.onVolumeChanged(volume));
        K.Button("StartButton", canvas, "", intro.bootGame, "start_game");
    }
}
