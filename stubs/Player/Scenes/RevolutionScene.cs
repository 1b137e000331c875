// Stand-in for the game's "revolution" scene file: the story screen shown on the first start, with its volume slider.
using UnityEngine;

public static class RevolutionScene
{
    public static void Build()
    {
        SceneKit.MainCamera(new Vector3(0, 1, -10), Vector3.zero);
        SceneKit.Obj<AudioSource>("Sound").playOnAwake = false;
        var canvas = SceneKit.Canvas().transform;
        SceneKit.Image("Background", canvas, Color.black);
        var intro = SceneKit.Obj<SoundIntro>("SoundIntro");
        intro.IntroTexture = SceneKit.Image("IntroTexture", canvas, new Color(1, 1, 1, 0));
        SceneKit.Text("Story", canvas, "", "revolution_text");
        SceneKit.Text("VolumeLabel", canvas, "", "volume");
        var volume = SceneKit.Slider("Volume", canvas, 0, 100, Userdata.current.volume_music);
        volume.wholeNumbers = true;
        volume.onValueChanged.AddListener(v => intro.onVolumeChanged(volume));
        SceneKit.Button("StartButton", canvas, "", intro.bootGame, "start_game");
    }
}
