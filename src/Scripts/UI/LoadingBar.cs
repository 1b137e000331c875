/*
 * Shows progress as an Image fill that eases toward loadingPercentage on each fixed step. An
 * optional particle system is resized to cover only the filled part of the bar: particle count,
 * emission rate and emitter shape all follow the percentage. The int overload also writes "value /
 * max" text before converting to a percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{
    public float particleMultiplier = 2;
    public float loadingPercentage = 100;

    public float barSpeedMultiplier = 1;

    public Image loadingBar;

    public Text loadingText;

    public ParticleSystem ps;

    void Start()
    {
        setPercentage(loadingPercentage);
    }

    public void setPercentage(float percentage)
    {
        loadingPercentage = percentage;
        updateParticleSystem();
    }

    public void setPercentage(int value, int max_value)
    {
        loadingText.text = value + " / " + max_value;

        // Example: 3 of 12 gives 3/12*100 = 25 percent.
        setPercentage((float)value / max_value * 100f);
    }

    /// <summary>
    /// Lerp with t = fixedDeltaTime closes a fixed fraction of the remaining gap each step, so the
    /// fill approaches the target without jumping.
    /// </summary>
    void FixedUpdate()
    {
        //Update the loading bar progresss
        loadingBar.fillAmount = Mathf.Lerp(loadingBar.fillAmount, loadingPercentage / 100f, Time.fixedDeltaTime);
    }

    public void updateParticleSystem()
    {
        if(ps == null)
        {
            return;
        }

        var main = ps.main;
        // Example: 50 percent with multiplier 2 gives 100 max particles, and emission between 30
        // and 50 per second.
        main.maxParticles = (int)(loadingPercentage * particleMultiplier);

        var emission = ps.emission;
        var rate = emission.rateOverTime;
        rate.constantMin = (int)(main.maxParticles * 0.3f);
        rate.constantMax = (int)(main.maxParticles * 0.5f);
        emission.rateOverTime = rate;

        var shape = ps.shape;
        Vector3 size = loadingBar.GetComponent<RectTransform>().sizeDelta;
        Vector3 scale = size;
        scale.x *= (loadingPercentage / 100f);
        shape.scale = new Vector3(scale.x, 0, scale.y);
        // Shifts the emitter left by half the unfilled width. On a 200-wide bar at 50 percent,
        // scale.x is 100 and position.x is -50, centred over the filled half.
        shape.position = new Vector3(-(size.x / 2f) * (1f - (loadingPercentage / 100f)), 0, 0);
    }
}
