/*
 * Runs one match. Awake reads the saved level, vehicle, mode and opponent choices from
 * PlayerPrefs, spawns the vehicle and that match's balls or opposing vehicles, and sets the win
 * target and either a countdown or a hit limit. StartGame hides the skip button, hands the view to
 * the follow camera and starts the countdown where one applies. Each potted ball goes through
 * UpdateBallsPottedText, which adds coins and completes the mission at the target; the countdown
 * running out or the hit limit reaching zero fails it. The isGameOver flag makes MissionComplete
 * and MissionFail one-shot, and their coroutines save coins and animate the result panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

    public GameObject skipButton;
    public GameObject pausePanel;
    public GameObject gameplayPanel;
    public GameObject missionCompletePanel;
    public GameObject missionFailPanel;
    public GameObject[] vehiclesPrefabs;
    GameObject vehicleObj;
    public GameObject nextButton;
    public GameObject[] ballsPrefabs;
    public GameObject[] vehicleBallsPrefabs;
    public GameObject freeModeVehicles;
    public GameObject freeModeBalls;

    [Space]
    public Text coinsTextGameplay;
    public Text ballsPottedText;
    public Text coinsEarnedTextGameover;
    public Text coinsTextGameover;
    public Text coinsEarnedTextGameComplete;
    public Text coinsTextGameComplete;
    public Text targetHitsText;
    public Text timerText;

    [Space]
    public VehicleCamera vehicleCamera;
    public ParticleSystem[] allConfettiPS;

    int currentLevel;
    int currentVehicle;
    int currentMode;
    int currentOpponent;
    /// <summary>
    /// Coin total when the scene loaded; coins minus this gives the coins earned shown on both
    /// result panels.
    /// </summary>
    int startCoins;
    /// <summary>
    /// Set by the first MissionComplete or MissionFail; every later call to either returns at once.
    /// </summary>
    bool isGameOver = false;
    int coinsEarned;
    int coins;
    public Material tableMat;
    public Texture[] tableTextures;

    public LevelsInfo[] levelsInfo;

    /// <summary>
    /// Balls to pot to win; Awake replaces it with 15 in free mode or with the level's value in
    /// career.
    /// </summary>
    int targetBalls = 3;

    /// <summary>
    /// Cached yield objects reused at every coroutine step. All use scaled time, so they stall
    /// while Pause holds timeScale at 0.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(0.02f);
    string colonText = " : ";
    WaitForSeconds waitOneSec = new WaitForSeconds(1f);
    WaitForSeconds waitCountStep = new WaitForSeconds(0.01f);
    public static GameManager instance;
    /// <summary>
    /// Hits left before a hit-limited career level fails; in free mode and time-based levels it
    /// keeps its default of 20 and its label is hidden.
    /// </summary>
    int targetHits = 20;
    Coroutine writeTextCoroutine;
    Coroutine timerCoroutine;
    int ballsPotted;

    void Awake() {

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        instance = this;
        // Reset to 1 because Time.timeScale is global, so a reload from the pause panel would
        // otherwise keep the 0 set by Pause.
        Time.timeScale = 1;

        currentLevel = PlayerPrefs.GetInt("CurrentLevel");
        currentVehicle = PlayerPrefs.GetInt("CurrentVehicle");
        currentMode = PlayerPrefs.GetInt("Mode");
        currentOpponent = PlayerPrefs.GetInt("OpponentMode");
        coins = PlayerPrefs.GetInt("Coins");
        startCoins = coins;
        coinsTextGameplay.text = coins.ToString();

        vehicleObj = Instantiate(vehiclesPrefabs[currentVehicle]);

        if(currentMode == 0) { //Free

            targetBalls = 15;
            if (currentOpponent == 0) {
                Instantiate(freeModeBalls);
            }
            else {
                Instantiate(freeModeVehicles);
            }
            targetHitsText.transform.parent.gameObject.SetActive(false);
            timerText.transform.parent.gameObject.SetActive(true);
            timeLeft = 200;
        }
        else { // Career

            if(levelsInfo[currentLevel].isTimeBased) {
                timeLeft = levelsInfo[currentLevel].totalTime;
                timerText.text = timeLeft.ToString();
                targetHitsText.transform.parent.gameObject.SetActive(false);
                timerText.transform.parent.gameObject.SetActive(true);
            }
            else {
                targetHits = levelsInfo[currentLevel].targetHits;
                targetHitsText.transform.parent.gameObject.SetActive(true);
                timerText.transform.parent.gameObject.SetActive(false);
            }

            targetBalls = levelsInfo[currentLevel].targetBalls;

            if (currentOpponent == 0) {
                Instantiate(levelsInfo[currentLevel].levelBalls);
            }
            else {
                Instantiate(levelsInfo[currentLevel].levelVehicles);
            }
        }

        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Length
        // - 1 can come up.
        tableMat.mainTexture = tableTextures[Random.Range(0, tableTextures.Length)];
        ballsPottedText.text = ballsPotted +" / "+ targetBalls;
        targetHitsText.text = targetHits.ToString();
        vehicleCamera.target = vehicleObj.transform;

    }

    public void StartGame() {

        skipButton.SetActive(false);
        gameplayPanel.SetActive(true);
        vehicleCamera.enabled = true;
        vehicleCamera.GetComponent<Animator>().enabled = false;

        // Free mode and time-based career levels run a countdown; hit-limited levels have none.
        if(currentMode == 1) {
            if(levelsInfo[currentLevel].isTimeBased) {
                timerCoroutine = StartCoroutine(TimerCoroutine());
            }
        }
        else {
            timerCoroutine = StartCoroutine(TimerCoroutine());
        }

    }

    IEnumerator WriteText(string str) {
        for (int i = 0; i < str.Length; i++) {
            yield return wait;
        }
    }

    
    int timeLeft;
    /// <summary>
    /// Shows timeLeft as minutes : seconds without zero padding, for example 125 gives "2 : 5", and
    /// takes one off per scaled second. The first value is drawn before the loop and again inside
    /// it, so it stays up about two seconds. At zero the loop exits and, unless the match already
    /// ended, fails with reason 1.
    /// </summary>
    public IEnumerator TimerCoroutine() {
        yield return null;

        timerText.text = timeLeft / 60 + colonText + timeLeft % 60;
        yield return waitOneSec;
        while (timeLeft > 0) {
            timerText.text = timeLeft/ 60 + colonText + timeLeft % 60;
            yield return waitOneSec;
            timeLeft--;
        }

        if (!isGameOver) {
            MissionFail(1);
        }
    }

    /// <summary>
    /// Keys force complete (P), fail as time up (O) and start (L) while the skip button shows.
    /// </summary>
    public void Update() {

        if(Input.GetKeyDown(KeyCode.P)) {
            MissionComplete();
        }
        else if(Input.GetKeyDown(KeyCode.O)) {
            MissionFail(1);
        }
        
        if(Input.GetKeyDown(KeyCode.L) && skipButton.activeSelf) {
            StartGame();
        }

    }

    /// <summary>
    /// Reason 1 means time up and changes the fail heading, found as the first child of the panel's
    /// first child, to Time's Up. Other reasons keep the panel's own text.
    /// </summary>
    public void MissionFail(int reason) {
        print("MissionFail");

        if (isGameOver) {
            return;
        }
        isGameOver = true;
        gameplayPanel.SetActive(false);

        if(reason == 1) {
            missionFailPanel.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Time's Up";
        }
        StartCoroutine(MissionFailCoroutine());
    }

    IEnumerator MissionFailCoroutine() {

        yield return waitOneSec;
        // Only pot rewards count here; a failed match gets no bonus.
        coinsEarned = coins - startCoins;
        coinsEarnedTextGameover.text = "Coins Earned: "+coinsEarned;
        PlayerPrefs.SetInt("Coins", coins);
        coinsTextGameover.text = "Total Coins: "+coins.ToString();
        int steps, inc;
        // Counts up in at most 50 steps, then shows the total. For example, 230 earned gives 50
        // steps of 4, then 230. Under 50 counts by one, and zero earned runs no steps.
        if (coinsEarned < 50) {
            steps = coinsEarned;
            inc = 1;
        }
        else {
            inc = coinsEarned / 50;
            steps = 50;
        }

        int shownCoins = 0;
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.coinsCounting);
        for (int i = 0; i < steps; i++) {
            shownCoins+=inc;
            coinsEarnedTextGameover.text = "Coins Earned: " + shownCoins;
            yield return waitCountStep;
        }
        coinsEarnedTextGameover.text = "Coins Earned: " + coinsEarned;
        missionFailPanel.SetActive(true);
        vehicleObj.SetActive(false);
    }


    public void MissionComplete() {

        if (isGameOver) {
            return;
        }
        isGameOver = true;

        for (int i = 0; i < allConfettiPS.Length; i++) {
            allConfettiPS[i].Play();
        }

        SoundManager.instance.PlayOneShotClip(SoundManager.instance.levelCompleteClip);

        if(timerCoroutine != null) {
            StopCoroutine(timerCoroutine);
        }

        // Unlocks one more level only when the finished level is at or past the highest open one,
        // capped at 14. For example, with LevelsUnlocked at 3, finishing level 3 makes it 4, and
        // replaying level 1 leaves it at 3. This also runs in free mode with whatever CurrentLevel
        // is stored.
        int levelsUnlocked = PlayerPrefs.GetInt("LevelsUnlocked");
        if(currentLevel >= levelsUnlocked) {
            if(levelsUnlocked < 14) {
                levelsUnlocked++;
                PlayerPrefs.SetInt("LevelsUnlocked", levelsUnlocked);
            }
        }

        StartCoroutine(MissionCompleteCoroutine());
    }

    IEnumerator MissionCompleteCoroutine() {

        coinsEarnedTextGameComplete.text = string.Empty;
        // The two-second wait outlasts the CoinsCounter started by the winning pot (at least 50 ×
        // 0.02 s), so its 100 coins are already in coins when the total is taken.
        yield return waitOneSec;
        yield return waitOneSec;
        
        // Fixed 500-coin win bonus, included in coinsEarned. For example, three pots (300) plus
        // the bonus count up in 50 steps of 16 to Coins Earned: 800.
        coins += 500;
        coinsEarned = coins - startCoins;
        PlayerPrefs.SetInt("Coins", coins);
        coinsTextGameComplete.text = "Total Coins: "+coins.ToString();

        gameplayPanel.SetActive(false);
        missionCompletePanel.SetActive(true);
        vehicleObj.SetActive(false);
        yield return waitOneSec;

        int steps, inc;
        if(coinsEarned < 50) {
            steps = coinsEarned; 
            inc = 1;
        }
        else {
            inc = coinsEarned / 50;
            steps = 50;
        }

        int shownCoins = 0;
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.coinsCounting);
        for (int i = 0; i < steps; i++) {
            shownCoins += inc;
            coinsEarnedTextGameComplete.text = "Coins Earned: " + shownCoins ;
            yield return waitCountStep;
        }
        coinsEarnedTextGameComplete.text = "Coins Earned: " + coinsEarned;

    }

    /// <summary>
    /// Called for each potted ball. Each call starts its own CoinsCounter worth 100 coins. The win
    /// check runs after the increment, so with a target of 3 the third pot calls MissionComplete.
    /// </summary>
    public void UpdateBallsPottedText() {

        StartCoroutine(CoinsCounter());

        ballsPotted++;
        ballsPottedText.text = ballsPotted +" / "+ targetBalls ;
        if (ballsPotted >= targetBalls) {
            MissionComplete();
        }
    }

    /// <summary>
    /// Only hit-limited career levels count hits. Reaching zero fails with reason 0, which keeps
    /// the fail panel's default text.
    /// </summary>
    public void UpdateTargetHitsText() {
        if(currentMode == 0 || levelsInfo[currentLevel].isTimeBased) {
            return;
        }
        targetHits--;
        targetHitsText.text = targetHits.ToString();
        if(targetHits <= 0) {
            MissionFail(0);
        }
    }

    /// <summary>
    /// Adds 2 coins every 0.02 s for 50 steps, 100 per pot, and saves only after the last step.
    /// Overlapping pots run separate counters that each add their own 100.
    /// </summary>
    IEnumerator CoinsCounter() {
        for (int i = 0; i < 50; i++) {
            coins += 2;
            coinsTextGameplay.text = coins.ToString();
            yield return wait;
        }
        PlayerPrefs.SetInt("Coins", coins);
    }

    public void Pause() {
        Time.timeScale = 0;
        pausePanel.SetActive(true);
        gameplayPanel.SetActive(false);
        // The velocity is saved before the vehicle is deactivated, and Resume writes it back so
        // the vehicle carries on at the speed it had.
        velocity = vehicleObj.GetComponent<Rigidbody>().velocity;
        vehicleObj.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }
    Vector3 velocity;

    public void Resume() {
        Time.timeScale = 1;
        pausePanel.SetActive(false);
        gameplayPanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
        vehicleObj.SetActive(true);
        vehicleObj.GetComponent<Rigidbody>().velocity = velocity;
    }

    public void Home() {
        SceneManager.LoadScene("home");
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void Restart() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void Next() {
        // Advances the saved level up to index 14, the same cap as unlocking. On the last level,
        // Next reloads that level.
        if(currentLevel < 14) {
            currentLevel++;
            PlayerPrefs.SetInt("CurrentLevel", currentLevel);
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

}

/// <summary>
/// Per-level career settings edited in the Inspector. totalTime (seconds) is read only when
/// isTimeBased is true and targetHits only when it is false; levelBalls spawns against opponent 0
/// and levelVehicles otherwise.
/// </summary>
[System.Serializable]
public class LevelsInfo {
    public GameObject levelVehicles;
    public GameObject levelBalls;
    public bool isTimeBased;
    public int totalTime;
    public int targetHits;
    public int targetBalls;
}
