using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Launches the game through the start's own scene and plays it with the start's commands.</summary>
static class Game
{
    /// <summary>A new launch with the seed; a new PlayerPrefs folder unless the last one is kept.</summary>
    public static void Launch(int seed, int stage = 1, bool keepPrefs = false)
    {
        if (!keepPrefs)
            Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "ball-and-pins-tests", Guid.NewGuid().ToString()));
        Engine.Reset(seed);
        if (stage != 1) PlayerPrefs.SetInt("StageNum", stage);
        GameScene.Build(seed);
        Engine.Run(0.5f);
    }

    public static void Do(params string[] commands)
    {
        foreach (var c in commands) Assert.True(Program.Play(c), c);
    }

    public static GUiController UI => GUiController.Instance;
    public static string[] Messages => Engine.ActiveComponents<TextMeshProUGUI>().Where(t => t.gameObject.name == "Message(Clone)").Select(t => t.text).ToArray();
    public static GameObject Ball => GPlayerSpawner.Instance.nowPlayer;
    public static Rigidbody Body => Ball.GetComponent<Rigidbody>();
    public static GPlayerMover Mover => Ball.GetComponent<GPlayerMover>();
    public static string LandName => Mover.thisLand ? Mover.thisLand.name : "";

    /// <summary>Runs frames until the condition holds; false if it never did within the seconds.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds = 40)
    {
        for (int i = 0; i < seconds / Time.deltaTime; i++)
        {
            if (condition()) return true;
            Engine.Frame();
        }
        return condition();
    }

    public static void Until(Func<bool> condition, float seconds = 40) => Assert.True(RunUntil(condition, seconds));
}
