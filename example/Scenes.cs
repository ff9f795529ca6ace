/*
 * Builds the home and game scenes in code. The host registers Home and Game as scene builders, and
 * Engine.Step runs one during a scene load with loading set, so no Awake or OnEnable runs until
 * the whole scene exists; after that the new shown roots are woken. Scripts on objects that start
 * hidden get their Awake only when the object is first shown. Home also fills wired, the table
 * Host.Tap checks before letting a button be tapped. Game puts every vehicle, ball and car set
 * under the inactive Prefabs root, where Engine.Find does not see them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The two scenes, built in code: the objects, components and references a scene file would hold.
/// Art is blank: clips, sprites and textures carry a name only.
/// </summary>
public static class Scenes {

    /// <summary>
    /// One price per vehicle, the first one free; its length of four sets how many vehicle models,
    /// sprites, stat entries and vehicle prefabs are built.
    /// </summary>
    public static readonly int[] prices = { 0, 500, 1500, 3000 };

    /// <summary>Taps whose button is not on the script's own object, or can be hidden or locked.</summary>
    public static Dictionary<string, GameObject> wired;

    /// <summary>
    /// The parent is set before SetActive, so activeInHierarchy already reflects the parent; during
    /// a scene build Engine.Activate returns at once, so no script is woken here.
    /// </summary>
    static GameObject Add(string name, GameObject parent = null, bool active = true) {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The component is added after SetActive, so it wakes later, on the scene load or when its
    /// object is shown.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new() =>
        Add(name, parent, active).AddComponent<T>();

    static Text Label(string name, GameObject parent, string text = "") {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// Only the name is set, and it is what a played sound prints.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };

    public static void Home() {
        // Rebuilt on each load of home, so it holds only this scene's buttons; keys are
        // Class.Method, with a number added where one method has several buttons. Game leaves the
        // table as it is.
        wired = new Dictionary<string, GameObject>();
        SoundManager sound = Add<SoundManager>("SoundManager", null);
        // The two sources sit on child objects named Music and Sounds under the manager.
        sound.bgAudioSource = Add<AudioSource>("Music", sound.gameObject);
        sound.soundsAudioSource = Add<AudioSource>("Sounds", sound.gameObject);
        sound.buttonClickClip = Clip("buttonClick");
        sound.coinPopClip = Clip("coinPop");
        sound.coinPickClip = Clip("coinPick");
        sound.explosionClip = Clip("explosion");
        sound.purchaseClip = Clip("purchase");
        sound.levelCompleteClip = Clip("levelComplete");
        sound.coinsCounting = Clip("coinsCounting");
        sound.ballHit = Clip("ballHit");
        sound.carHit = Clip("carHit");

        // A root with a camera child and a target child; Host's drag command reports the target's
        // facing after the drag.
        CamRotate showroom = Add<CamRotate>("Showroom", null);
        showroom.camObj = Add("ShowroomCamera", showroom.gameObject).transform;
        showroom.target = Add("ShowroomTarget", showroom.gameObject).transform;
        showroom.speed = 20;

        MainMenu menu = Add<MainMenu>("Canvas", null);
        GameObject canvas = menu.gameObject;
        // Only the main panel starts shown; every panel created hidden keeps its scripts asleep
        // until it is shown.
        menu.mainPanel = Add("MainPanel", canvas);
        menu.coinsText = Label("CoinsText", menu.mainPanel);
        menu.removeAdsButton = Add("RemoveAdsButton", menu.mainPanel);
        menu.modePanel = Add("ModePanel", canvas, false);
        menu.vehicleSelectionPanel = Add("VehicleSelectionPanel", canvas, false);
        GameObject levelPanel = Add("LevelSelectionPanel", canvas, false);
        GameObject opponentPanel = Add("OpponentPanel", canvas, false);
        GameObject loadingPanel = Add("LoadingPanel", canvas, false);
        GameObject notEnoughCashPanel = Add("NotEnoughCashPanel", canvas, false);
        menu.storePanel = Add("StorePanel", canvas, false);
        menu.settingsPanel = Add("SettingsPanel", canvas, false);
        menu.quitPanel = Add("QuitPanel", canvas, false);

        // Added to a hidden panel, so this script gets Awake and OnEnable only when the panel is
        // shown through SetActive.
        VehicleSelection vehicles = menu.vehicleSelectionPanel.AddComponent<VehicleSelection>();
        GameObject panel = vehicles.gameObject;
        vehicles.selectButton = Add("SelectButton", panel);
        // The buy button starts hidden and carries the price label, so the label shows only with
        // it.
        vehicles.buyButton = Add("BuyButton", panel, false);
        vehicles.priceText = Label("PriceText", vehicles.buyButton);
        // A tap on Continue or BuyVehicle is refused while the matching button is hidden.
        wired["VehicleSelection.Continue"] = vehicles.selectButton;
        wired["VehicleSelection.BuyVehicle"] = vehicles.buyButton;
        // Both taps are accepted only while the opponent panel is shown, and then Host.Tap may
        // reach LevelSelection on its hidden panel.
        wired["LevelSelection.BackFromOpponentSelection"] = wired["LevelSelection.SelectOpponentMode"] = opponentPanel;
        vehicles.coinsText = Label("VehicleCoinsText", panel);
        vehicles.modeSelectionPanel = menu.modePanel;
        vehicles.levelSelectionPanel = levelPanel;
        vehicles.notEnoughCashPanel = notEnoughCashPanel;
        vehicles.storePanel = menu.storePanel;
        vehicles.opponentPanel = opponentPanel;
        vehicles.raceFillBar = Add<Image>("RaceBar", panel);
        vehicles.brakeFillBar = Add<Image>("BrakeBar", panel);
        vehicles.handlingFillBar = Add<Image>("HandlingBar", panel);
        vehicles.vehicleAnimator = Add<Animator>("VehicleModel", panel);
        vehicles.vehicleImage = Add<Image>("VehicleImage", panel);
        vehicles.scrollRect = Add<ScrollRect>("CarList", panel);
        vehicles.scrollRect.content = Add("CarListContent", vehicles.scrollRect.gameObject).transform;
        // The same array object as Scenes.prices, so the vehicle count agrees with Game's prefabs.
        vehicles.prices = prices;
        // The stat rows hold one entry per vehicle in price order, e.g. vehicle 2 has race 0.75,
        // brake 0.7 and handling 0.8.
        vehicles.race = new[] { 0.5f, 0.6f, 0.75f, 0.9f };
        vehicles.brake = new[] { 0.4f, 0.55f, 0.7f, 0.85f };
        vehicles.handling = new[] { 0.6f, 0.5f, 0.8f, 0.9f };
        vehicles.vehiclesChildImages = new GameObject[prices.Length];
        vehicles.vehicleSprites = new Sprite[prices.Length];
        for (int i = 0; i < prices.Length; i++) {
            // Only Car0 starts shown; Car1 to Car3 are hidden children of the model object.
            vehicles.vehiclesChildImages[i] = Add("Car" + i, vehicles.vehicleAnimator.gameObject, i == 0);
            vehicles.vehicleSprites[i] = new Sprite { name = "car" + i };
        }

        LevelSelection levels = levelPanel.AddComponent<LevelSelection>();
        levels.vehicleSelectionPanel = menu.vehicleSelectionPanel;
        levels.loadingPanel = loadingPanel;
        levels.opponentPanel = opponentPanel;
        // Fifteen level buttons, the same count as Game's fifteen level infos.
        levels.levelButtons = new Button[15];
        for (int i = 0; i < 15; i++) {
            levels.levelButtons[i] = Add<Button>("Level" + i, levelPanel);
            // The key joins the method and the index with a space, the form Host.Tap builds from
            // the command words, e.g. LevelSelection.SelectLevel 4.
            wired["LevelSelection.SelectLevel " + i] = levels.levelButtons[i].gameObject;
            // Each button gets both an unlocked and a locked label, and both are shown when the
            // scene is built.
            Label("Unlocked" + i, levels.levelButtons[i].gameObject, "Level " + i);
            Label("Locked" + i, levels.levelButtons[i].gameObject, "locked");
        }

        IAPPanel store = menu.storePanel.AddComponent<IAPPanel>();
        store.coinsText = Label("StoreCoinsText", menu.storePanel);
        store.reward1Text = Label("Reward1Text", menu.storePanel);
        store.reward2Text = Label("Reward2Text", menu.storePanel);
        // Each LocalPrice gets one of the three flags set and, in the loop below, a Text on its
        // own object as its price field.
        LocalPrice removeAdsPrice = Add<LocalPrice>("RemoveAdsPrice", menu.storePanel);
        removeAdsPrice.isRemoveAd = true;
        LocalPrice vehiclesPrice = Add<LocalPrice>("UnlockAllVehiclesPrice", menu.storePanel);
        vehiclesPrice.isUnlockAllVehicles = true;
        LocalPrice levelsPrice = Add<LocalPrice>("UnlockAllLevelsPrice", menu.storePanel);
        levelsPrice.isUnlockAllLevels = true;
        foreach (LocalPrice price in new[] { removeAdsPrice, vehiclesPrice, levelsPrice }) {
            price.price = price.gameObject.AddComponent<Text>();
        }

        Settings settings = menu.settingsPanel.AddComponent<Settings>();
        // The settings icons are bare objects, one for each option named.
        settings.lowQualityImage = Add("LowQualityIcon", menu.settingsPanel);
        settings.mediumQualityImage = Add("MediumQualityIcon", menu.settingsPanel);
        settings.highQualityImage = Add("HighQualityIcon", menu.settingsPanel);
        settings.steeringImage = Add("SteeringIcon", menu.settingsPanel);
        settings.buttonsImage = Add("ButtonsIcon", menu.settingsPanel);
        settings.tiltImage = Add("TiltIcon", menu.settingsPanel);
        settings.soundOnSprite = Add("SoundOnIcon", menu.settingsPanel);
        settings.soundOffSprite = Add("SoundOffIcon", menu.settingsPanel);

        // An active root, so it is woken on the load; it holds the vehicle script that sits on the
        // hidden panel.
        Add<MyIAPManager>("IAPManager", null).vehicleSelection = vehicles;
    }

    /// <summary>A set of n balls (tag Balls) or opponent cars (tag Cars) in a row on the table.</summary>
    static GameObject Set(string name, GameObject prefabs, string tag, int n) {
        // Placed under the prefab root, so the set and its items are left out of Engine.Find.
        GameObject set = Add(name, prefabs);
        for (int i = 0; i < n; i++) {
            GameObject item = Add(tag + i, set);
            item.tag = tag;
            item.transform.position = new Vector3(i, 0.5f, 0);
            item.AddComponent<Rigidbody>();
            item.AddComponent<Collider>();
            item.AddComponent<BallsController>();
        }
        return set;
    }

    public static void Game() {
        // Named Prefabs and hidden: isPrefab checks this root name, and because the root is
        // inactive nothing beneath it wakes.
        GameObject prefabs = Add("Prefabs", null, false);
        GameManager game = Add<GameManager>("GameManager", null);
        // One vehicle per price, each tagged Player, with a body, a collider and a CarController.
        game.vehiclesPrefabs = new GameObject[prices.Length];
        for (int i = 0; i < prices.Length; i++) {
            GameObject car = game.vehiclesPrefabs[i] = Add("Vehicle" + i, prefabs);
            car.tag = "Player";
            car.AddComponent<Rigidbody>();
            car.AddComponent<Collider>();
            car.AddComponent<CarController>();
        }
        game.ballsPrefabs = new GameObject[0];
        game.vehicleBallsPrefabs = new GameObject[0];
        // Fifteen balls and fifteen cars for free mode.
        game.freeModeBalls = Set("FreeModeBalls", prefabs, "Balls", 15);
        game.freeModeVehicles = Set("FreeModeVehicles", prefabs, "Cars", 15);
        // Even levels are time-based, odd ones hit-based.
        game.levelsInfo = new LevelsInfo[15];
        for (int i = 0; i < 15; i++) {
            // Level 3, for example, is hit-based, with totalTime 90, targetHits 8 and targetBalls
            // 4, and gets 5 balls and 5 cars. Because i / 2 is integer division, the sets grow by
            // one every two levels, from 4 at level 0 to 11 at level 14, and targetBalls stays one
            // below the set size.
            game.levelsInfo[i] = new LevelsInfo {
                isTimeBased = i % 2 == 0, totalTime = 60 + 10 * i, targetHits = 5 + i, targetBalls = 3 + i / 2,
                levelBalls = Set("Level" + i + "Balls", prefabs, "Balls", 4 + i / 2),
                levelVehicles = Set("Level" + i + "Vehicles", prefabs, "Cars", 4 + i / 2)
            };
        }

        // A second Canvas for the game; only the skip button starts shown.
        GameObject canvas = Add("Canvas");
        game.skipButton = Add("SkipButton", canvas);
        game.gameplayPanel = Add("GameplayPanel", canvas, false);
        game.coinsTextGameplay = Label("CoinsText", game.gameplayPanel);
        game.ballsPottedText = Label("BallsPottedText", game.gameplayPanel);
        // The target-hits and timer labels each sit on their own holder object, so each shows or
        // hides with its holder.
        game.targetHitsText = Label("TargetHitsText", Add("TargetHits", game.gameplayPanel));
        game.timerText = Label("TimerText", Add("Timer", game.gameplayPanel));
        game.pausePanel = Add("PausePanel", canvas, false);
        game.missionCompletePanel = Add("MissionCompletePanel", canvas, false);
        game.coinsEarnedTextGameComplete = Label("CompleteCoinsEarned", game.missionCompletePanel);
        game.coinsTextGameComplete = Label("CompleteTotalCoins", game.missionCompletePanel);
        game.nextButton = Add("NextButton", game.missionCompletePanel);
        game.missionFailPanel = Add("MissionFailPanel", canvas, false);
        // This label is kept in no field and holds fixed text.
        Label("FailReason", Add("FailTitle", game.missionFailPanel), "Mission Failed");
        game.coinsEarnedTextGameover = Label("FailCoinsEarned", game.missionFailPanel);
        game.coinsTextGameover = Label("FailTotalCoins", game.missionFailPanel);

        game.vehicleCamera = Add<VehicleCamera>("VehicleCamera", null);
        // Disabled, so Engine.Step gives it no Start or Update until something enables it.
        game.vehicleCamera.enabled = false;
        game.vehicleCamera.gameObject.AddComponent<Animator>();
        // Each Play prints the system's name.
        game.allConfettiPS = new[] { Add<ParticleSystem>("ConfettiLeft", null), Add<ParticleSystem>("ConfettiRight", null) };
        game.tableMat = new Material { name = "Table" };
        // Three table textures; the material starts with none set.
        game.tableTextures = new[] { new Texture { name = "felt green" }, new Texture { name = "felt blue" }, new Texture { name = "felt red" } };

        GameObject table = Add("Table");
        // Six holes tagged Hole, each with a collider and two particle systems; Host's pot and
        // fall commands use Hole0, the first one found.
        for (int i = 0; i < 6; i++) {
            HoleScript hole = Add<HoleScript>("Hole" + i, table);
            hole.gameObject.tag = "Hole";
            hole.gameObject.AddComponent<Collider>();
            hole.psCoins = Add<ParticleSystem>("Hole" + i + "Coins", hole.gameObject);
            hole.psConfetti = Add<ParticleSystem>("Hole" + i + "Confetti", hole.gameObject);
        }
        // The one collider tagged Boundary, which Host's out command finds by tag.
        Add<Collider>("Boundary", table).gameObject.tag = "Boundary";
    }
}
