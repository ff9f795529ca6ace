/*
 * Level list panel. Each time it opens, it locks or unlocks the level buttons from the
 * LevelsUnlocked pref and pops them in with a scale animation. Choosing a level saves CurrentLevel
 * and moves to the opponent panel. Choosing an opponent there saves OpponentMode and loads the
 * game scene, whose GameManager reads both prefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelection : MonoBehaviour {

    public GameObject vehicleSelectionPanel;
    public GameObject loadingPanel;

    public Button[] levelButtons;
    public GameObject opponentPanel;

    WaitForSeconds wait = new WaitForSeconds(0.01f);

    private void OnEnable() {
        CheckUnlockLevels();
    }

    /// <summary>
    /// Pop-in bounce in 0.1 scale steps, 0.01 s apart. It grows from 0 to 1.2, shrinks back, then
    /// rises again to 1, 19 steps in all.
    /// </summary>
    IEnumerator ButtonsAnim() {

        Vector3 scale = new Vector3(0, 0, 0);
        Vector3 scaleInc = new Vector3(0.1f, 0.1f, 0.1f);
        for (int i = 0; i < 12; i++) {
            yield return wait;
            for (int j = 0; j < levelButtons.Length; j++) {
                levelButtons[j].transform.localScale = scale;
            }
            scale += scaleInc;
        }
        // Starts from 1.2, where the first loop left scale, and sets 1.2 down to 0.9, leaving 0.8
        // in scale.
        for (int i = 0; i < 4; i++) {
            yield return wait;
            for (int j = 0; j < levelButtons.Length; j++) {
                levelButtons[j].transform.localScale = scale;
            }
            scale -= scaleInc;
        }
        // Sets 0.8, 0.9 and about 1.0, since 0.1f steps add float error. The 1.1 left in scale
        // afterwards is never applied.
        for (int i = 0; i < 3; i++) {
            yield return wait;
            for (int j = 0; j < levelButtons.Length; j++) {
                levelButtons[j].transform.localScale = scale;
            }
            scale += scaleInc;
        }
    }

    public void Back() {
        vehicleSelectionPanel.SetActive(true);
        gameObject.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void SelectLevel(int i) {
        PlayerPrefs.SetInt("CurrentLevel", i);
        opponentPanel.SetActive(true);
        
        gameObject.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);

    }

    public void BackFromOpponentSelection() {
        // In free mode (Mode 0) this goes back to vehicle selection; in career it re-opens this
        // level list.
        if(PlayerPrefs.GetInt("Mode") == 0) {
            vehicleSelectionPanel.SetActive(true);
        }
        else {
            gameObject.SetActive(true);
        }
        opponentPanel.SetActive(false);
    }

    public void SelectOpponentMode(int i) {
        // 0 selects a ball set and any other value selects opposing vehicles, as GameManager.Awake
        // reads it.
        PlayerPrefs.SetInt("OpponentMode", i);
        loadingPanel.SetActive(true);
        SceneManager.LoadSceneAsync("game");
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void CheckUnlockLevels() {

        int levelsUnlocked = PlayerPrefs.GetInt("LevelsUnlocked");

        for (int i = 0; i < levelButtons.Length; i++) {

            // Button i is open when i <= LevelsUnlocked, so with no saved value only level 0 is
            // open, and the cap of 14 in GameManager opens at most 15 buttons. Child 0 shows on
            // open buttons and child 1 on locked ones.
            if(i <= levelsUnlocked) {
                levelButtons[i].interactable = true;
                levelButtons[i].transform.GetChild(0).gameObject.SetActive(true);
                levelButtons[i].transform.GetChild(1).gameObject.SetActive(false);
            }
            else {
                levelButtons[i].interactable = false;
                levelButtons[i].transform.GetChild(0).gameObject.SetActive(false);
                levelButtons[i].transform.GetChild(1).gameObject.SetActive(true);
            }
        }

        StartCoroutine(ButtonsAnim());

    }

}
