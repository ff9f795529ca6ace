/*
 * Plays matches in the game scene. StartMatch(mode, level, opponent) reaches the scene from the
 * home menu, with mode 0 for free play and mode 1 for the career. Run commands then drive the
 * match, and the tests check GameManager's texts, saved PlayerPrefs values and which objects are
 * live or shown. Time moves only through "wait" commands, so each asserted value holds only for
 * the seconds waited before it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Play {

    /// <summary>
    /// Read on every use, so after a Restart that reloads the scene it gives whichever instance is
    /// current at that moment.
    /// </summary>
    static GameManager Game => GameManager.instance;

    /// <summary>
    /// Balls and cars both carry BallsController and differ only by tag. Only active ones are
    /// counted, so a potted ball drops out of the count once it is deactivated or gone.
    /// </summary>
    static int Live(string tag) => Engine.Find<BallsController>().Count(b => b.gameObject.activeInHierarchy && b.CompareTag(tag));

    [Fact]
    public void free_mode_spawns_15_balls_the_car_and_a_200_s_timer() {
        PlayerPrefs.SetInt("Coins", 70);
        PlayerPrefs.SetInt("Vehicle2", 1);
        Run("MainMenu.OpenBikesPanel", "VehicleSelection.SelectVehicle 2", "VehicleSelection.Back");
        StartMatch(0, 0, 0);
        // Free play starts with 15 balls, a target of 15, the 70 saved coins and a clone of the
        // car chosen above.
        Assert.Equal((15, "0 / 15", "70", "Vehicle2(Clone)"), (Live("Balls"), Game.ballsPottedText.text, Game.coinsTextGameplay.text, Vehicle.name));
        Assert.True(Game.timerText.transform.parent.gameObject.activeSelf && !Game.targetHitsText.transform.parent.gameObject.activeSelf);
        Assert.Contains(Game.tableMat.mainTexture, Game.tableTextures);
        Run("GameManager.StartGame", "wait 1.1");
        // The 200 s free-play timer reads as minutes and seconds: 3 × 60 + 20 = 200 gives "3 :
        // 20".
        Assert.Equal("3 : 20", Game.timerText.text);
    }

    [Fact]
    public void career_hit_level_spawns_its_cars_and_shows_hits_without_a_timer() {
        PlayerPrefs.SetInt("LevelsUnlocked", 14);
        StartMatch(1, 1, 1);
        // Career level 1 is hit-based: 4 cars, no balls, a target of 3 and 6 hits allowed, with
        // the hits panel shown in place of the timer panel.
        Assert.Equal((4, 0, "0 / 3", "6"), (Live("Cars"), Live("Balls"), Game.ballsPottedText.text, Game.targetHitsText.text));
        Assert.True(!Game.timerText.transform.parent.gameObject.activeSelf && Game.targetHitsText.transform.parent.gameObject.activeSelf);
        Run("key L", "wait 3");
        Assert.Equal("", Game.timerText.text);
    }

    [Fact]
    public void start_shows_gameplay_and_the_timer_counts_down_to_times_up() {
        StartMatch(1, 0, 0);
        Run("GameManager.StartGame");
        Assert.True(!Shown("SkipButton") && Shown("GameplayPanel") && Game.vehicleCamera.enabled);
        Assert.False(Game.vehicleCamera.GetComponent<Animator>().enabled);
        Run("wait 1.1");
        // Level 0 allows 60 s, and seconds are not zero-padded, so the timer reads "1 : 0" and,
        // four seconds later, "0 : 56".
        Assert.Equal("1 : 0", Game.timerText.text);
        Run("wait 4");
        Assert.Equal("0 : 56", Game.timerText.text);
        // About 62.6 s have now passed in all, beyond the 60 s limit, so the mission fails with
        // the time-out reason.
        Run("wait 57.5");
        Assert.Equal("Time's Up", TextOf("FailReason"));
        Assert.True(Shown("MissionFailPanel"));
    }

    [Fact]
    public void a_potted_ball_counts_once_pays_100_coins_and_goes_after_10_s() {
        StartMatch(0, 0, 0);
        // Potting the same ball twice must print the coin sound and the hole's coin particles once
        // each. Splitting the output on a line and subtracting one counts how often that line
        // appears.
        string output = Run("key L", "pot 0", "pot 0");
        Assert.Equal((1, 1), (output.Split("sound: coinPick").Length - 1, output.Split("particles: Hole0Coins").Length - 1));
        Assert.Equal("1 / 15", Game.ballsPottedText.text);
        // The 100 coins for the pot are saved between 0.5 s and 1.1 s after it, not at once.
        Run("wait 0.5");
        Assert.Equal(0, Saved("Coins"));
        Run("wait 0.6");
        Assert.Equal((100, "100"), (Saved("Coins"), Game.coinsTextGameplay.text));
        Run("wait 9");
        Assert.Equal(14, Live("Balls"));
    }

    [Fact]
    public void reaching_the_target_completes_the_mission() {
        StartMatch(1, 0, 0);
        Assert.DoesNotContain("levelComplete", Run("key L", "pot 0", "pot 1"));
        Assert.Contains("levelComplete", Run("pot 2"));
    }

    [Fact]
    public void a_ball_off_the_table_returns_and_a_hit_ball_is_pushed_along_the_car() {
        StartMatch(0, 0, 0);
        BallsController ball = Engine.Find<BallsController>().First(b => b.name == "Balls2");
        ball.transform.position = new Vector3(9, -3, 9);
        ball.GetComponent<Rigidbody>().velocity = new Vector3(1, 1, 1);
        Run("key L", "out 2", "wait 1.9");
        // The ball off the table stays put for at least 1.9 s. By 2.1 s it is back at (2, 2.5, 0)
        // with zero velocity.
        Assert.Equal(-3f, ball.transform.position.y);
        Run("wait 0.2");
        Assert.Equal("(2.0, 2.5, 0.0) (0.0, 0.0, 0.0)", ball.transform.position + " " + ball.GetComponent<Rigidbody>().velocity);
        Assert.Contains("Balls14 velocity (0.0, 0.0, 4.0)", Run("bump ball 4"));
    }

    [Fact]
    public void contacts_raise_drag_and_count_hits_at_most_once_per_half_second() {
        PlayerPrefs.SetInt("LevelsUnlocked", 1);
        StartMatch(1, 1, 0);
        // On a hit-based level a bump at 3 plays the hit sound, counts one hit (6 down to 5) and
        // sets the car's drag to 5.
        Assert.Contains("sound: ballHit", Run("key L", "bump ball 3"));
        Assert.Equal(("5", 5f), (Game.targetHitsText.text, Vehicle.GetComponent<Rigidbody>().drag));
        // A second hit 0.3 s later is ignored, with no sound and no count. Below, a bump at 0.5 is
        // not counted either, even 0.9 s after the counted hit.
        Assert.DoesNotContain("sound", Run("wait 0.3", "bump ball 3"));
        Assert.Equal("5", Game.targetHitsText.text);
        Run("wait 0.6", "bump ball 0.5");
        Assert.Equal("5", Game.targetHitsText.text);
        Run("wait 0.6");
        Assert.Equal(0f, Vehicle.GetComponent<Rigidbody>().drag);
        // Four more counted hits take the count from 5 to 1 without failing. The sixth hit
        // overall, after the loop, fails the mission.
        for (int i = 0; i < 4; i++) {
            Assert.DoesNotContain("MissionFail", Run("bump ball 3", "wait 0.6"));
        }
        Assert.Contains("MissionFail", Run("bump ball 3"));
    }

    [Fact]
    public void free_mode_counts_no_hits_even_when_its_level_is_hit_based() {
        StartMatch(0, 0, 0);
        // Free play's level 10 is forced to be hit-based here, yet 20 hits never fail: in free
        // play hits are not counted at all.
        Game.levelsInfo[10].isTimeBased = false;
        Run("key L");
        for (int i = 0; i < 20; i++) {
            Assert.DoesNotContain("MissionFail", Run("bump ball 3", "wait 0.6"));
        }
    }

    [Fact]
    public void falling_into_a_hole_fails_with_the_default_text() {
        StartMatch(0, 0, 1);
        Assert.Contains("MissionFail", Run("key L", "fall", "wait 1.1"));
        Assert.Equal(("Mission Failed", "Coins Earned: 0"), (TextOf("FailReason"), TextOf("FailCoinsEarned")));
    }

    [Fact]
    public void complete_unlocks_the_next_level_and_counts_500_coins_up_in_50_steps() {
        StartMatch(1, 0, 0);
        string output = Run("key L", "key P");
        Assert.Contains("particles: ConfettiLeft", output);
        Assert.Contains("sound: levelComplete", output);
        Assert.Equal(1, Saved("LevelsUnlocked"));
        Run("wait 2.5");
        Assert.Equal((500, "Total Coins: 500"), (Saved("Coins"), TextOf("CompleteTotalCoins")));
        Assert.True(Shown("MissionCompletePanel") && !Vehicle.activeSelf);
        var steps = new List<string>();
        // Sampling every 0.02 s for 1.8 s catches each step of the earned-coins count: 10, 20, …
        // 500, which is 50 steps of 10. Blank text before the count starts is dropped.
        for (int i = 0; i < 90; i++) {
            Run("wait 0.02");
            steps.Add(TextOf("CompleteCoinsEarned"));
        }
        Assert.Equal(Enumerable.Range(1, 50).Select(i => "Coins Earned: " + i * 10), steps.Distinct().Where(s => s != ""));
    }

    [Fact]
    public void only_the_highest_level_unlocks_one_more_up_to_14_and_Next_stays_on_the_last() {
        PlayerPrefs.SetInt("LevelsUnlocked", 5);
        StartMatch(1, 3, 0);
        // Finishing level 3 with 5 unlocked leaves LevelsUnlocked at 5, and Next moves on to level
        // 4.
        Run("key P");
        Assert.Equal(5, Saved("LevelsUnlocked"));
        Run("GameManager.Next");
        Assert.Equal(4, Saved("CurrentLevel"));
        PlayerPrefs.SetInt("LevelsUnlocked", 14);
        PlayerPrefs.SetInt("CurrentLevel", 14);
        // At level 14 with 14 unlocked, completing unlocks nothing more and Next stays on 14.
        Run("GameManager.Restart", "key P", "GameManager.Next");
        Assert.Equal((14, 14), (Saved("LevelsUnlocked"), Saved("CurrentLevel")));
    }

    [Fact]
    public void time_up_saves_coins_counts_them_and_hides_the_car() {
        StartMatch(0, 0, 0);
        Run("key L", "pot 0", "wait 1.1", "key O", "wait 0.9");
        Assert.Equal("Time's Up", TextOf("FailReason"));
        // After time-up the reason is written at once, but the fail panel stays hidden for at
        // least 0.9 s.
        Assert.False(Shown("MissionFailPanel"));
        Run("wait 0.2");
        Assert.Equal((100, "Total Coins: 100"), (Saved("Coins"), TextOf("FailTotalCoins")));
        Run("wait 1.1");
        Assert.Equal("Coins Earned: 100", TextOf("FailCoinsEarned"));
        Assert.True(Shown("MissionFailPanel") && !Vehicle.activeSelf);
    }

    [Fact]
    public void only_the_first_of_fail_or_complete_counts() {
        StartMatch(1, 0, 0);
        // When a fail comes first, the later completion is ignored and nothing unlocks. After
        // Restart, the reverse order holds.
        Assert.DoesNotContain("levelComplete", Run("key L", "key O", "key P", "wait 5"));
        Assert.Equal(0, Saved("LevelsUnlocked"));
        Assert.True(Shown("MissionFailPanel") && !Shown("MissionCompletePanel"));
        Run("GameManager.Restart", "key L", "key P", "key O", "wait 5");
        Assert.True(Shown("MissionCompletePanel") && !Shown("MissionFailPanel"));
    }

    [Fact]
    public void pause_stops_time_and_the_car_and_the_buttons_leave_the_game() {
        StartMatch(0, 0, 0);
        Run("key L", "wait 3");
        Vehicle.GetComponent<Rigidbody>().velocity = new Vector3(1, 0, 2);
        GameObject car = Vehicle;
        string timer = Game.timerText.text;
        Run("GameManager.Pause", "wait 5");
        // Pause sets time scale to 0, deactivates the car and keeps the timer text unchanged
        // through 5 s of waiting.
        Assert.True(Time.timeScale == 0 && !car.activeSelf && Shown("PausePanel"));
        Assert.Equal(timer, Game.timerText.text);
        Run("GameManager.Resume");
        // Resume restores time scale 1 and the velocity the car had before the pause.
        Assert.Equal((1f, "(1.0, 0.0, 2.0)"), (Time.timeScale, car.GetComponent<Rigidbody>().velocity.ToString()));
        Assert.Contains("load scene: game", Run("GameManager.Restart"));
        Assert.NotSame(car, Vehicle);
        Run("GameManager.Pause", "GameManager.Home");
        Assert.True(Shown("MainPanel") && Time.timeScale == 1);
    }
}
