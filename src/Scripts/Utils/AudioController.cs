using UnityEngine;

public class AudioController : MonoBehaviour
{
    //Music follows the music volume, everything else the sound volume
    public bool music;

    void Start()
    {
        updateSound();
    }

    public void updateSound()
    {
        GetComponent<AudioSource>().volume = (music ? Userdata.current.volume_music : Userdata.current.volume_sound) / 100f;
    }
}
