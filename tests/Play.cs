using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

// The host is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the example's scenes and prefabs, with the keyboard as the first device.
/// </summary>
public static class Play
{
    public static StringWriter Log;

    public static void Start()
    {
        Host.Log = Log = new StringWriter();
        Scenes.Setup();
    }

    public static int Logged(string line) => Regex.Matches(Log.ToString(), "^" + line + "\r?$", RegexOptions.Multiline).Count;

    public static VisualElement Root<T>() where T : Component => Host.Find<T>().Single().GetComponent<UIDocument>().rootVisualElement;

    public static void Tap(InputDevice device, string control)
    {
        device.Set(control, 1);
        Host.Frame();
        device.Set(control, 0);
    }

    public static List<InputDevice> ToSelection(int gamepads)
    {
        Start();
        for (int i = 0; i < gamepads; i++)
        {
            InputSystem.AddDevice<Gamepad>();
        }
        SceneManager.LoadSceneAsync("CharacterSelection");
        Host.Frame();
        return InputSystem.devices.ToList();
    }

    public static string Connect(InputDevice device) => device is Keyboard ? "enter" : "buttonSouth";

    /// <summary>
    /// All join; then player i, on device i, picks character i + 1 and readies; returns the characters of the
    /// level that follows, before the countdown.
    /// </summary>
    public static List<Character> ToLevel(int players)
    {
        List<InputDevice> devices = ToSelection(players - 1);
        devices.ForEach(d => Tap(d, Connect(d)));
        foreach (InputDevice device in devices)
        {
            for (int j = 0; j < devices.IndexOf(device); j++)
            {
                Tap(device, "dpad/right");
            }
            Tap(device, Connect(device));
        }
        return NextLevel();
    }

    // Runs until the next Level scene is built.
    public static List<Character> NextLevel()
    {
        LevelManager old = LevelManager.Instance;
        for (int frames = 0; LevelManager.Instance == null || ReferenceEquals(LevelManager.Instance, old); frames++)
        {
            Assert.True(frames < 300, "no level loaded");
            Host.Frame();
        }
        Host.Frame();
        return Host.Find<Character>().OrderBy(c => c.characterNum).ToList();
    }

    public static List<Character> ToRace(int players)
    {
        List<Character> characters = ToLevel(players);
        Host.Run(3.9f);
        return characters;
    }

    public static void Finish(Character character)
    {
        character.transform.position = Host.Find<FinishLine>().Single().transform.position;
        Host.Run(0.05f);
    }

    public static bool Moves(int player) => ((Controls)GameManager.Instance.connectedUsers[player].actions).Character.Move.enabled;
}
