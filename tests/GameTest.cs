using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the host does, from an empty scene and empty PlayerPrefs, and
/// plays it with the host's commands. What the stand-ins print is kept in Log.
/// </summary>
public abstract class GameTest : IDisposable {
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter log = new StringWriter();

    protected GameTest () {
        PlayerPrefs.DeleteAll();
        Console.SetOut(log);
        Restart();
    }

    public void Dispose () {
        Console.SetOut(console);
    }

    protected string Log { get { return log.ToString(); } }
    protected static GameController Game { get { return GameController.instance; } }
    protected static UIController UI { get { return GameController.instance.UI; } }

    /// <summary>
    /// Starts the game again on what is stored.
    /// </summary>
    protected static void Restart () {
        Engine.Clear();
        Host.Start();
    }

    protected static void Run (params string[] commands) {
        foreach (string command in commands) {
            Host.Execute(command);
        }
    }

    /// <summary>
    /// Shots that score, perfect or after a rim hit, each ball then reaching the floor.
    /// </summary>
    protected static void Shoot (int count, bool perfect = true) {
        for (int i = 0; i < count; i++) {
            if (!perfect) {
                Run("ball Hoop");
            }
            Run("ball Score", "ball Die");
        }
    }

    protected static void PlayChallenge (int number) {
        Run("call UIController MenuToChallenges", "click " + number, "call UIController ChallengesToGameplay");
    }

    protected static void LoseDefaultGame () {
        Run("ball Miss", "wait 5.5");
    }

    protected static void UnlockAll () {
        foreach (GameObject[] items in new GameObject[][] { UI.shopController.balls, UI.shopController.hoops, UI.shopController.nets }) {
            foreach (GameObject item in items) {
                UI.shopController.Unlock(item);
            }
        }
    }

    protected static bool Marked (int challenge) {
        return UI.challengesController.container.transform.GetChild(challenge - 1).GetChild(1).gameObject.activeSelf;
    }

    protected static int Count (string text, string part) {
        return text.Split(part).Length - 1;
    }
}
