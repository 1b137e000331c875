/*
 * Plays a timed intro splash. FixedUpdate counts elapsed seconds and loads the menu scene after
 * six seconds, or sooner on the first touch or key press. OnGUI fades the intro image's alpha over
 * that time.
 */
using UnityEngine;
using UnityEngine.UI;

public class Intro : MonoBehaviour
{
    public Image IntroTexture;

    public float fadeSpeed = 0.1f;
    public int drawDepth = -1000;

    private float fadeDir = -1f;
    private float wait;
    private float alpha;

    private bool isLoading;

    void FixedUpdate()
    {

        if (isLoading)
            return;

        wait += Time.fixedDeltaTime;

        if ((Input.touches.Length != 0 || Input.anyKey))
        {
            // Pushing wait past the six-second limit makes the check below load the menu in this
            // same step.
            wait = 100f;
            isLoading = true;
        }

        if (wait >= 6f)
        {
            isLoading = true;
            CustomSceneManager.LoadScene("menu", true, false);
            FindObjectOfType<AudioSource>().Stop();

        }
    }


    void OnGUI()
    {
        if (isLoading)
            return;

        // With the defaults (fadeDir -1, fadeSpeed 0.1), alpha rises 0.1 per second until 1.7 s,
        // falls 0.2 per second until 3.5 s, then rises 0.2 per second, always clamped to 0..1.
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


}
