/*
 * Copies the saved user settings into the sliders and the quality dropdown on Start. Each later
 * change is written back to Userdata, saved at once, and pushed to live AudioController and
 * PlayerUnit objects where it affects them. Quality goes to QualitySettings only and is not
 * stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    public Slider slider_sound;
    public Slider slider_music;
    public Slider slider_health_scale;
    public Slider slider_movement_speed;
    public Slider slider_zoom_speed;
    public Dropdown quality_dropdown;

    // Start is called before the first frame update
    void Start()
    {
        slider_music.value = Userdata.current.volume_music;
        slider_sound.value = Userdata.current.volume_sound;
        slider_health_scale.value = Userdata.current.healthBarSize;
        slider_movement_speed.value = Userdata.current.camMovementSpeed;
        slider_zoom_speed.value = Userdata.current.camZoomSpeed;

        // The dropdown index is the quality level index.
        quality_dropdown.value = QualitySettings.GetQualityLevel();
    }

    public void setMusicVolume(Slider slider)
    {
        // Casting truncates, so 0.9 becomes 0.
        Userdata.current.volume_music = (int)slider.value;
        Userdata.current.Save();
        foreach (AudioController ac in FindObjectsOfType<AudioController>())
        {
            ac.updateSound();
        }
    }

    public void setSoundVolume(Slider slider)
    {
        Userdata.current.volume_sound = (int)slider.value;
        Userdata.current.Save();

        foreach (AudioController ac in FindObjectsOfType<AudioController>())
        {
            ac.updateSound();
        }
    }

    public void setHealthBarSize(Slider slider)
    {
        Userdata.current.healthBarSize = (int)slider.value;
        Userdata.current.Save();

        // Every PlayerUnit in the scene redraws its health display at the new size.
        foreach (PlayerUnit pu in FindObjectsOfType<PlayerUnit>())
        {
            pu.updateHealth();
        }
    }

    public void setCamZoomSpeed(Slider slider)
    {
        // Rounds to two decimals: 1.23456 becomes 123.456, then 123, then 1.23.
        Userdata.current.camZoomSpeed = Mathf.Round(slider.value * 100)/100;
        Userdata.current.Save();
    }

    public void setCamMovementSpeed(Slider slider)
    {
        Userdata.current.camMovementSpeed = Mathf.Round(slider.value * 100) / 100;
        Userdata.current.Save();
    }

    public void updateQualitySettings()
    {
        QualitySettings.SetQualityLevel(quality_dropdown.value);
    }
}
