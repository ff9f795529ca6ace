/*
 * Settings panel for graphics quality, sound and steering mode. Start reads the saved prefs and
 * applies them through the same setters the buttons call. Each choice therefore updates its
 * highlight image, saves its pref and applies the Unity or RCC setting in one place.
 */
using UnityEngine;

public class Settings : MonoBehaviour {

    public GameObject lowQualityImage;
    public GameObject mediumQualityImage;
    public GameObject highQualityImage;

    public GameObject steeringImage;
    public GameObject buttonsImage;
    public GameObject tiltImage;

    public GameObject soundOnSprite;
    public GameObject soundOffSprite;

    public int qualityLevel;

    void Start () {
        // The stored level is 1 to 3, with 2 as the default. Any other value leaves quality and
        // highlights unchanged.
        qualityLevel = PlayerPrefs.GetInt("QualityLevel", 2);
        if(qualityLevel == 1) {
            SetLowQuality();
        }
        else if (qualityLevel == 2) {
            SetMediumQuality();
        }
        else if (qualityLevel == 3) {
            SetHighQuality();
        }

        int soundLevel = PlayerPrefs.GetInt("Sound");
        if(soundLevel == 0) {
            soundOnSprite.SetActive(false);
            soundOffSprite.SetActive(true);
        }
        else {
            soundOnSprite.SetActive(true);
            soundOffSprite.SetActive(false);
        }

        // Controls 0 means buttons, 1 means tilt, and any other value means the steering wheel.
        int controls = PlayerPrefs.GetInt("Controls");
        if(controls == 0) {
            SetButtonsControl();
        }
        else if(controls == 1) {
            SetTiltControl();
        }
        else {
            SetSteeringnsControl();
        }

    }

    public void SetLowQuality() {
        lowQualityImage.SetActive(true);
        mediumQualityImage.SetActive(false);
        highQualityImage.SetActive(false);
        // The pref is one above Unity's quality index: saved 1 selects index 0, 2 selects 1 and 3
        // selects 2. Because Start calls these setters, the click clip also plays when the panel
        // first starts.
        PlayerPrefs.SetInt("QualityLevel", 1);
        QualitySettings.SetQualityLevel(0);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void SetMediumQuality() {
        lowQualityImage.SetActive(false);
        mediumQualityImage.SetActive(true);
        highQualityImage.SetActive(false);
        PlayerPrefs.SetInt("QualityLevel", 2);
        QualitySettings.SetQualityLevel(1);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void SetHighQuality() {
        lowQualityImage.SetActive(false);
        mediumQualityImage.SetActive(false);
        highQualityImage.SetActive(true);
        PlayerPrefs.SetInt("QualityLevel", 3);
        QualitySettings.SetQualityLevel(2);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void SetSound() {
        int soundLevel = PlayerPrefs.GetInt("Sound");
        // Flips between 0 and 1, so 1 becomes 0 (muted) and 0 becomes 1, and the new
        // AudioListener.volume applies at once.
        soundLevel = 1 - soundLevel;
        PlayerPrefs.SetInt("Sound", soundLevel);
        AudioListener.volume = soundLevel;

        if (soundLevel == 0) {
            soundOnSprite.SetActive(false);
            soundOffSprite.SetActive(true);
        }
        else {
            soundOnSprite.SetActive(true);
            soundOffSprite.SetActive(false);
        }
    }

    public void SetButtonsControl() {
        tiltImage.SetActive(false);
        steeringImage.SetActive(false);
        buttonsImage.SetActive(true);
        // Both RCC flags off means button steering; for tilt or wheel, exactly one of them is set.
        RCC_Settings.Instance.useAccelerometerForSteering = false;
        RCC_Settings.Instance.useSteeringWheelForSteering = false;
        // The saved code matches Start's mapping and MainMenu's first-run default of 0.
        PlayerPrefs.SetInt("Controls", 0);
    }

    public void SetTiltControl() {
        tiltImage.SetActive(true);
        steeringImage.SetActive(false);
        buttonsImage.SetActive(false);
        RCC_Settings.Instance.useAccelerometerForSteering = true;
        RCC_Settings.Instance.useSteeringWheelForSteering = false;
        PlayerPrefs.SetInt("Controls", 1);
    }

    public void SetSteeringnsControl() {
        tiltImage.SetActive(false);
        steeringImage.SetActive(true);
        buttonsImage.SetActive(false);
        RCC_Settings.Instance.useAccelerometerForSteering = false;
        RCC_Settings.Instance.useSteeringWheelForSteering = true;
        PlayerPrefs.SetInt("Controls", 2);
    }

    public void Back() {
        // Only hides the panel; each choice was already saved when it was made.
        gameObject.SetActive(false);
    }

}
