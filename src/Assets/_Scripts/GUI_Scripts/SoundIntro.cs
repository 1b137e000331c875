/*
 * Loops the intro image fade every six seconds and restarts the scene's AudioSource at each loop.
 * A slider sets music and sound volume, and bootGame saves the settings and loads the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundIntro : MonoBehaviour
{
    public Image IntroTexture;

    public float fadeSpeed = 0.1f;
    public int drawDepth = -1000;

    private float fadeDir = -1f;
    private float wait;
    private float alpha;

    void FixedUpdate()
    {
        wait += Time.fixedDeltaTime;

        if (wait >= 6f)
        {
            // Resetting wait and alpha restarts the fade from transparent, so the cycle repeats
            // indefinitely.
            wait = 0;
            alpha = 0;

            FindObjectOfType<AudioSource>().Play();
        }
    }


    void OnGUI()
    {
        if (wait < 1.7f)
        {
            alpha -= fadeDir * fadeSpeed * Time.deltaTime;
            alpha = Mathf.Clamp01(alpha);
        }
        else if (wait >= 3.5f && wait <= 6)
        {
            alpha -= fadeDir * fadeSpeed * Time.deltaTime * 2f;
            alpha = Mathf.Clamp01(alpha);
        }
        else
        {
            alpha += fadeDir * fadeSpeed * Time.deltaTime * 2f;
            alpha = Mathf.Clamp01(alpha);
        }

        IntroTexture.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
    }


    public void fadeIn()
    {
        fadeDir = -1f;

    }

    public void fadeOut()
    {
        fadeDir = 1f;

    }

    public void onVolumeChanged(Slider slider)
    {
        Userdata.current.volume_music = (int)slider.value;
        Userdata.current.volume_sound = (int)slider.value;
        // The slider value is treated as a percentage: 50 stores 50 for both volumes and sets the
        // audio source volume to 0.5.
        FindObjectOfType<AudioSource>().volume = slider.value / 100f;
    }

    public void bootGame()
    {
        // The flag is saved before the scene change, so it is on disk when the menu loads.
        Userdata.current.showedRevolution = true;
        Userdata.current.Save();
        CustomSceneManager.LoadScene("menu", true, true);
    }
}
