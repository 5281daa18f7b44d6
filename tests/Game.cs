using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

// Starts the game the way the host does (the same scenes, the same commands) and reads what the player would see.
public static class Game
{
    /// <summary>
    /// Shared by every test and cleared on each Start, so a test sees only the lines of its own
    /// run.
    /// </summary>
    public static readonly List<string> Output = new List<string>();
    static bool registered;

    // a run of the program: fresh saved data unless keepData (a restart), then the loading scene loads the game
    public static void Start(string scene = "Loading", bool keepData = false)
    {
        Engine.Reset();
        // The same seed on every run, so the level layouts and random choices repeat between runs.
        UnityEngine.Random.InitState(7);

        // A new folder for each fresh start keeps saved data from leaking between tests; keepData
        // leaves the path as it was, so a restart reads the same files.
        if (!keepData)
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "arcade-plane-tests", Guid.NewGuid().ToString("N"));

        // Reread after the path is chosen, so the prefs come from that folder.
        PlayerPrefs.Reload();
        Output.Clear();
        Engine.Output = Output.Add;

        // Scenes are registered once per process, because Start runs many times.
        if (!registered)
        {
            Scenes.Register();
            registered = true;
        }

        SceneManager.LoadScene(scene);
        // Three seconds of game time, enough for the loading scene to reach the game before the
        // test acts.
        Engine.Run(3f);
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Commands.Execute(command);
    }

    // the lines printed while the commands ran
    public static List<string> Printed(params string[] commands)
    {
        int from = Output.Count;
        Do(commands);
        return Output.Skip(from).ToList();
    }

    public static GameManager Manager { get { return Singleton<GameManager>.self; } }

    public static GameObject Find(string name) { return Engine.SceneObjects(true).FirstOrDefault(o => o.name == name); }

    public static bool Shown(Component c) { return c != null && c.gameObject.activeInHierarchy; }

    public static T Field<T>(object target, string name)
    {
        // Non-public fields are included. GetField gives null for an unknown name, so a wrong name
        // fails with a null reference.
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static T Call<T>(object target, string name, params object[] args)
    {
        // GetMethod throws if the name has several overloads.
        return (T)target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
    }

    // from the menu into level 1, past the fly-away and the level's start
    public static void Play()
    {
        Do("click MenuUI.OnPlayButtonClicked", "wait 2");
    }
}
