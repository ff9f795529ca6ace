using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the README does: a fresh first launch on the home scene.</summary>
public abstract class Play {

    protected Play() => Host.Boot();

    protected static string Run(params string[] commands) => string.Concat(commands.Select(Host.Run));

    protected static int Saved(string key) => PlayerPrefs.GetInt(key);

    protected static string TextOf(string name) => Engine.Find<Text>().First(t => t.name == name).text;

    protected static bool Shown(string name) => Engine.Find<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy);

    /// <summary>From the home menu to the game scene: mode, car, level (career), opponents.</summary>
    protected static void StartMatch(int mode, int level, int opponent) {
        Run("MainMenu.Play", "MainMenu.SelectMode " + mode, "VehicleSelection.Continue");
        if (mode == 1) {
            Run("LevelSelection.SelectLevel " + level);
        }
        Run("LevelSelection.SelectOpponentMode " + opponent, "wait 0.1");
    }

    protected static GameObject Vehicle => GameManager.instance.vehicleCamera.target.gameObject;
}
