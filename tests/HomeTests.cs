/*
 * Exercises the home scene: first-launch defaults, panel navigation, settings, buying and choosing
 * cars, level and opponent choice, the store's videos and purchases, the turning showroom and the
 * SoundManager that persists across scenes. Each test starts from a fresh first launch and presses
 * buttons through Run as "Class.Method argument" commands. It then checks PlayerPrefs, shown
 * objects and texts. Advertisement.result and StandInStore.paid decide how videos and purchases
 * end; purchases are declined unless paid is set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class HomeTests : Play {

    [Fact]
    public void first_launch_writes_defaults_and_turns_steering_options_off() {
        // Setup without a load lets the test set both steering flags and time scale 0 first.
        // Loading home must then reset them: Sound 1, Controls 0, both steering modes off, and
        // volume and time scale at 1.
        Host.Setup();
        RCC_Settings.Instance.useAccelerometerForSteering = RCC_Settings.Instance.useSteeringWheelForSteering = true;
        Time.timeScale = 0;
        Host.Load("home");
        Assert.Equal((1, 0), (Saved("Sound"), Saved("Controls")));
        Assert.False(RCC_Settings.Instance.useAccelerometerForSteering || RCC_Settings.Instance.useSteeringWheelForSteering);
        Assert.Equal((1f, 1f), (AudioListener.volume, Time.timeScale));
        Assert.True(Shown("RemoveAdsButton"));
    }

    [Fact]
    public void returning_player_sees_coins_saved_volume_and_no_remove_ads_button() {
        PlayerPrefs.SetInt("Coins", 250);
        PlayerPrefs.SetInt("Sound", 0);
        // A returning player's saved values apply on load: the coins text shows them, Sound 0
        // gives volume 0, and RemoveAds 1 hides its button.
        PlayerPrefs.SetInt("RemoveAds", 1);
        Host.Load("home");
        Assert.Equal("250", TextOf("CoinsText"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(Shown("RemoveAdsButton"));
    }

    [Fact]
    public void menu_navigation() {
        Run("MainMenu.Play");
        Assert.True(Shown("ModePanel") && !Shown("MainPanel"));
        // Choosing mode 1 saves it and moves from mode selection to vehicle selection.
        Run("MainMenu.BackFromModeSelection", "MainMenu.Play", "MainMenu.SelectMode 1");
        Assert.Equal(1, Saved("Mode"));
        Assert.True(Shown("VehicleSelectionPanel") && !Shown("ModePanel"));
        Run("MainMenu.OpenStore", "MainMenu.OpenSettings");
        Assert.True(Shown("StorePanel") && Shown("SettingsPanel"));
        Run("MainMenu.CloseSettings", "MainMenu.Quit");
        Assert.True(!Shown("SettingsPanel") && Shown("QuitPanel"));
        Run("MainMenu.QuitNo");
        Assert.False(Shown("QuitPanel"));
        // Rate and more-games print open requests, and Quit Yes prints quit. With no paid
        // purchase, the remove-ads request from the menu is declined.
        string output = Run("MainMenu.RateUs", "MainMenu.MoreGame", "MainMenu.Quit", "MainMenu.QuitYes", "MainMenu.RemoveAds");
        Assert.Contains("open: market://details?id=" + Application.identifier, output);
        Assert.Contains("open: https://play.google.com/store/apps/developer", output);
        Assert.Contains("quit", output);
        Assert.Contains("store: remove_ads declined", output);
    }

    [Fact]
    public void settings_save_and_apply_quality_sound_and_controls() {
        string output = Run("MainMenu.OpenSettings");
        // With nothing saved, settings applies quality level 1 and saves 2, so the saved value
        // sits one above the applied level. SetLowQuality shows the same offset: it saves 1 and
        // applies 0.
        Assert.Contains("quality level: 1", output);
        Assert.Equal(2, Saved("QualityLevel"));
        Assert.Contains("quality level: 0", Run("Settings.SetLowQuality"));
        Assert.Equal(1, Saved("QualityLevel"));
        // SetSound toggles Sound from 1 to 0 and mutes. SetSteeringnsControl saves Controls 2 and
        // turns on the steering wheel, and the icons follow both choices.
        Run("Settings.SetSound", "Settings.SetSteeringnsControl");
        Assert.Equal((0, 0f, 2), (Saved("Sound"), AudioListener.volume, Saved("Controls")));
        Assert.True(Shown("SoundOffIcon") && !Shown("SoundOnIcon") && Shown("SteeringIcon"));
        Assert.True(RCC_Settings.Instance.useSteeringWheelForSteering && !RCC_Settings.Instance.useAccelerometerForSteering);
        // Tilt turns the accelerometer on and the wheel off, and a second SetSound toggles back to
        // 1 with full volume.
        Run("Settings.SetTiltControl", "Settings.SetSound");
        Assert.True(RCC_Settings.Instance.useAccelerometerForSteering && !RCC_Settings.Instance.useSteeringWheelForSteering);
        Assert.Equal((1, 1f), (Saved("Sound"), AudioListener.volume));
        Run("Settings.Back");
        Assert.False(Shown("SettingsPanel"));
    }

    [Fact]
    public void settings_start_restores_what_is_saved() {
        PlayerPrefs.SetInt("QualityLevel", 3);
        PlayerPrefs.SetInt("Sound", 0);
        PlayerPrefs.SetInt("Controls", 1);
        // Saved values return on open: quality 3 applies level 2, and Controls 1 means tilt.
        Assert.Contains("quality level: 2", Run("MainMenu.OpenSettings"));
        Assert.True(Shown("HighQualityIcon") && Shown("SoundOffIcon") && Shown("TiltIcon") && !Shown("ButtonsIcon"));
        Assert.True(RCC_Settings.Instance.useAccelerometerForSteering);
    }

    [Fact]
    public void vehicle_selection_buys_a_car_or_asks_for_cash() {
        // With 600 coins, car 1 costs 500 and leaves 100. That is not enough for car 2, so the
        // not-enough-cash panel opens and nothing is spent.
        PlayerPrefs.SetInt("Coins", 600);
        Run("MainMenu.Play", "MainMenu.SelectMode 1", "VehicleSelection.SelectVehicle 1");
        Assert.Equal("Buy: 500", TextOf("PriceText"));
        Assert.True(Shown("BuyButton") && !Shown("SelectButton"));
        Run("VehicleSelection.BuyVehicle");
        Assert.Equal((1, 100, "100"), (Saved("Vehicle1"), Saved("Coins"), TextOf("VehicleCoinsText")));
        Assert.True(Shown("SelectButton") && !Shown("BuyButton"));
        Run("VehicleSelection.SelectVehicle 2", "VehicleSelection.BuyVehicle");
        Assert.Equal((0, 100), (Saved("Vehicle2"), Saved("Coins")));
        Assert.True(Shown("NotEnoughCashPanel"));
        Run("VehicleSelection.CloseNotEnoughCashPanel", "VehicleSelection.Right", "VehicleSelection.Right", "VehicleSelection.Left");
        Assert.False(Shown("NotEnoughCashPanel"));
        // Right, Right, Left leaves the scroll content at x = -300.
        Assert.Equal(-300f, Engine.Find<VehicleSelection>()[0].scrollRect.content.position.x);
        Run("VehicleSelection.SelectVehicle 1", "VehicleSelection.Continue");
        Assert.Equal(1, Saved("CurrentVehicle"));
        Assert.True(Shown("LevelSelectionPanel") && !Shown("VehicleSelectionPanel"));
    }

    [Fact]
    public void exactly_enough_coins_buys_and_leaves_zero() {
        PlayerPrefs.SetInt("Coins", 500);
        Run("MainMenu.OpenBikesPanel", "VehicleSelection.SelectVehicle 1", "VehicleSelection.BuyVehicle");
        // Coins equal to the price still buy the car and leave exactly 0.
        Assert.Equal((1, 0), (Saved("Vehicle1"), Saved("Coins")));
        Assert.False(Shown("NotEnoughCashPanel"));
    }

    [Fact]
    public void owned_cars_are_read_back_and_car_0_is_always_owned() {
        PlayerPrefs.SetInt("Vehicle0", 0);
        PlayerPrefs.SetInt("Vehicle3", 1);
        Run("MainMenu.OpenBikesPanel");
        // Car 0 counts as owned even when saved as 0. Car 3 is owned when saved as 1, and unset
        // cars are not owned.
        Assert.Equal(new[] { true, false, false, true }, Engine.Find<VehicleSelection>()[0].vehiclesUnlocked);
    }

    [Fact]
    public void stat_bars_ease_toward_the_car_stats_and_free_mode_continues_to_opponents() {
        PlayerPrefs.SetInt("Vehicle3", 1);
        Run("MainMenu.Play", "MainMenu.SelectMode 0", "VehicleSelection.SelectVehicle 3");
        VehicleSelection panel = Engine.Find<VehicleSelection>()[0];
        float before = panel.raceFillBar.fillAmount;
        Run("wait 0.02");
        // Each 0.02 s step moves the bar 5% of the remaining way toward 0.9 for car 3, so a bar at
        // 0 would reach 0.045. After 3 s the brake bar sits at 0.85 within two decimals.
        Assert.Equal(before + (0.9f - before) * 0.05f, panel.raceFillBar.fillAmount, 4);
        Run("wait 3");
        Assert.Equal(0.85f, panel.brakeFillBar.fillAmount, 2);
        Run("VehicleSelection.Continue");
        // In free play, Continue saves the car and sets CurrentLevel to 10, skipping level
        // selection. Back from opponents then returns to vehicle selection.
        Assert.Equal((3, 10), (Saved("CurrentVehicle"), Saved("CurrentLevel")));
        Assert.True(Shown("OpponentPanel") && !Shown("LevelSelectionPanel"));
        Run("LevelSelection.BackFromOpponentSelection");
        Assert.True(Shown("VehicleSelectionPanel") && !Shown("OpponentPanel"));
    }

    [Fact]
    public void level_selection_unlocks_up_to_saved_level_and_loads_the_game() {
        PlayerPrefs.SetInt("LevelsUnlocked", 2);
        Run("MainMenu.Play", "MainMenu.SelectMode 1", "VehicleSelection.Continue");
        var buttons = Engine.Find<LevelSelection>()[0].levelButtons;
        Assert.Equal(0f, buttons[0].transform.localScale.x);
        // With LevelsUnlocked 2, levels up to 2 are interactable and show as unlocked. Level 3 is
        // locked, and selecting it prints "locked". The level buttons start at scale 0 and grow
        // within 0.5 s.
        Assert.True(buttons[2].interactable && Shown("Unlocked2") && !Shown("Locked2"));
        Assert.True(!buttons[3].interactable && Shown("Locked3") && !Shown("Unlocked3"));
        Run("wait 0.5");
        Assert.NotEqual(0f, buttons[0].transform.localScale.x);
        Assert.Contains("locked", Run("LevelSelection.SelectLevel 3"));
        Run("LevelSelection.SelectLevel 2");
        Assert.Equal(2, Saved("CurrentLevel"));
        Assert.True(Shown("OpponentPanel") && !Shown("LevelSelectionPanel"));
        Run("LevelSelection.BackFromOpponentSelection");
        Assert.True(Shown("LevelSelectionPanel") && !Shown("OpponentPanel"));
        Run("LevelSelection.Back");
        Assert.True(Shown("VehicleSelectionPanel") && !Shown("LevelSelectionPanel"));
        Run("VehicleSelection.Continue", "LevelSelection.SelectLevel 1");
        // Picking an opponent mode saves it and loads the game scene.
        Assert.Contains("load scene: game", Run("LevelSelection.SelectOpponentMode 1"));
        Assert.Equal(1, Saved("OpponentMode"));
        Assert.Equal("game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void rewarded_videos_pay_pack_1_each_time_and_pack_2_every_third() {
        PlayerPrefs.SetInt("Coins", 50);
        Run("MainMenu.OpenStore");
        // Pack 1 pays 300 per video. Pack 2 counts views toward 3, kept in Video2Count across
        // reloads; on the third view it pays 1000 and resets, so 350 + 1000 = 1350.
        Assert.Equal(("50", "0 / 3"), (TextOf("StoreCoinsText"), TextOf("Reward2Text")));
        Run("IAPPanel.RewardCoinPack1");
        Assert.Equal(350, Saved("Coins"));
        Run("IAPPanel.RewardCoinPack2", "IAPPanel.RewardCoinPack2");
        Assert.Equal((350, 2, "2 / 3"), (Saved("Coins"), Saved("Video2Count"), TextOf("Reward2Text")));
        Host.Load("home");
        Run("MainMenu.OpenStore");
        Assert.Equal("2 / 3", TextOf("Reward2Text"));
        Run("IAPPanel.RewardCoinPack2");
        Assert.Equal((1350, 0, "0 / 3", "1350"), (Saved("Coins"), Saved("Video2Count"), TextOf("Reward2Text"), TextOf("StoreCoinsText")));
        Run("IAPPanel.Back");
        Assert.False(Shown("StorePanel"));
    }

    [Fact]
    public void a_skipped_video_pays_nothing() {
        Advertisement.result = ShowResult.Skipped;
        Run("MainMenu.OpenStore", "IAPPanel.RewardCoinPack1", "IAPPanel.RewardCoinPack2");
        // A skipped video pays nothing and does not advance the pack 2 count.
        Assert.Equal((0, "0 / 3"), (Saved("Coins"), TextOf("Reward2Text")));
    }

    [Fact]
    public void store_shows_prices_and_a_declined_purchase_grants_nothing() {
        Run("MainMenu.OpenStore");
        Assert.All(new[] { "RemoveAdsPrice", "UnlockAllVehiclesPrice", "UnlockAllLevelsPrice" }, n => Assert.Equal("$0.01", TextOf(n)));
        string output = Run("IAPPanel.RemoveAds", "IAPPanel.UnlockAllVehicles", "IAPPanel.UnlockAllLevels");
        Assert.Equal(3, output.Split("declined").Length - 1);
        // Declined purchases write no keys at all, not even zero values.
        Assert.False(PlayerPrefs.HasKey("RemoveAds") || PlayerPrefs.HasKey("Vehicle1") || PlayerPrefs.HasKey("LevelsUnlocked"));
    }

    [Fact]
    public void a_completed_purchase_grants_it() {
        StandInStore.paid = true;
        Run("MainMenu.OpenBikesPanel", "VehicleSelection.SelectVehicle 2", "VehicleSelection.OpenStore");
        // A paid unlock-all sets Vehicle0 to Vehicle3 to 1 and LevelsUnlocked to 14, and the open
        // vehicle panel switches car 2 to Select. RemoveAds is saved, so its button stays hidden
        // after a reload.
        Run("IAPPanel.UnlockAllVehicles", "IAPPanel.UnlockAllLevels", "IAPPanel.Back", "MainMenu.RemoveAds");
        Assert.Equal((1, 14), (Saved("RemoveAds"), Saved("LevelsUnlocked")));
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(1, Saved("Vehicle" + i)));
        Assert.True(Shown("SelectButton") && !Shown("BuyButton"));
        Host.Load("home");
        Assert.False(Shown("RemoveAdsButton"));
    }

    [Fact]
    public void showroom_turns_by_drag_or_at_speed_and_the_camera_follows() {
        CamRotate showroom = Engine.Find<CamRotate>()[0];
        // Yaw in degrees, taken from the x and z of the forward vector.
        float Yaw(Transform t) => System.MathF.Atan2(t.forward.x, t.forward.z) * 180 / System.MathF.PI;
        float start = Yaw(showroom.target);
        Run("drag 50");
        // A drag of 50 turns the car 10° (0.2° per unit), and it then turns by itself 20° in one
        // second. The camera trails it by between 0.5° and 3°.
        Assert.Equal(start + 10, Yaw(showroom.target), 2);
        Run("wait 1");
        Assert.Equal(start + 10 + 20, Yaw(showroom.target), 1);
        Assert.InRange(Yaw(showroom.camObj), Yaw(showroom.target) - 3, Yaw(showroom.target) - 0.5f);
    }

    [Fact]
    public void one_sound_manager_survives_loads_and_sets_volumes() {
        SoundManager first = SoundManager.instance;
        StartMatch(0, 0, 0);
        Host.Load("home");
        // The first SoundManager survives both scene loads and stays the only one, and its two
        // setters drive the effects and music sources.
        Assert.Same(first, SoundManager.instance);
        Assert.Single(Engine.Find<SoundManager>());
        first.SetSoundFx(0.5f);
        first.SetMusicFx(0.25f);
        Assert.Equal((0.5f, 0.25f), (first.soundsAudioSource.volume, first.bgAudioSource.volume));
    }
}
