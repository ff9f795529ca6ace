/*
 * Main menu. On start it writes default Sound and Controls prefs, applies the saved volume, and
 * hides the remove-ads button once that purchase is recorded. Its button handlers switch between
 * the main, mode, vehicle selection, store, settings and quit panels, store the chosen Mode for
 * the game scene, open store pages, and forward remove-ads to MyIAPManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MainMenu : MonoBehaviour {

    public GameObject mainPanel;
    public GameObject modePanel;
    public GameObject vehicleSelectionPanel;
    public GameObject storePanel;
    public GameObject settingsPanel;
    public GameObject removeAdsButton;
    public Text coinsText;
    int coins;

    public GameObject quitPanel;


    private void Start() {

        // Restores normal time, since leaving a paused match through Home would otherwise keep the
        // timeScale of 0.
        Time.timeScale = 1;

        if (!PlayerPrefs.HasKey("Sound")) {
            PlayerPrefs.SetInt("Sound", 1);
        }

        // First run defaults to button steering, with both RCC steering options off, matching
        // Controls 0 in Settings.
        if (!PlayerPrefs.HasKey("Controls")) {
            PlayerPrefs.SetInt("Controls", 0);
            RCC_Settings.Instance.useAccelerometerForSteering = false;
            RCC_Settings.Instance.useSteeringWheelForSteering = false;
        }

        if (!PlayerPrefs.HasKey("Sound")) {
            PlayerPrefs.SetInt("Sound", 1);
        }

        coins = PlayerPrefs.GetInt("Coins");
        coinsText.text = coins.ToString();

        // Sound is stored as 0 or 1, so this either fully mutes or unmutes.
        AudioListener.volume = PlayerPrefs.GetInt("Sound");

        if(PlayerPrefs.GetInt("RemoveAds", 0) == 1) {
            removeAdsButton.SetActive(false);
        }
    }

    public void Play() {
        modePanel.SetActive(true);
        mainPanel.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
        
    }

    public void OpenBikesPanel() {
        // Opens vehicle selection without writing Mode, so the last stored Mode stays in effect.
        modePanel.SetActive(false);
        vehicleSelectionPanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void SelectMode(int i) {
        // Mode 0 is free play and any other value is career, as GameManager reads it.
        PlayerPrefs.SetInt("Mode", i);
        vehicleSelectionPanel.SetActive(true);
        modePanel.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void BackFromModeSelection() {
        modePanel.SetActive(false);
        mainPanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void OpenStore() {
        storePanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void OpenSettings() {
        settingsPanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void CloseSettings() {
        settingsPanel.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void RateUs() {
        Application.OpenURL("market://details?id=" + Application.identifier);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void MoreGame() {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Ixnera+Games+Studio");
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void RemoveAds() {
        FindObjectOfType<MyIAPManager>().RemoveAds();
    }

    public void Quit() {
        // Only shows a confirmation; QuitYes does the exit.
        quitPanel.SetActive(true);
    }

    public void QuitYes() {
        Application.Quit();
    }

    public void QuitNo() {
        quitPanel.SetActive(false);
    }

}
