// Plays the game from typed commands, one a line, until the input ends; README.md lists them.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Program
{
    public static void Main()
    {
        Host.Log = Console.Out;
        Scenes.Setup();
        // Holds the devices that commands can name; the keyboard Scenes.Setup adds is expected to
        // be the first device, and plug adds gamepads here under new names.
        var devices = new Dictionary<string, InputDevice> { ["keyboard"] = InputSystem.devices[0] };
        // ReadLine returns null at the end of input, which ends the program.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            // When commands come from a file or a pipe they are echoed, so the transcript shows
            // each command ahead of its output.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            try
            {
                switch (words[0])
                {
                    case "wait":
                        // The invariant culture makes 0.5 parse the same in every locale.
                        Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "press":
                        devices[words[1]].Set(words[2], 1);
                        break;
                    case "release":
                        devices[words[1]].Set(words[2], 0);
                        break;
                    case "tap":
                        // One frame between the press and the release lets the game see the
                        // control held before it goes back to 0.
                        devices[words[1]].Set(words[2], 1);
                        Host.Frame();
                        devices[words[1]].Set(words[2], 0);
                        break;
                    case "set":
                        devices[words[1]].Set(words[2], float.Parse(words[3], CultureInfo.InvariantCulture));
                        break;
                    case "plug":
                        // With only the keyboard, Count is 1, so the first pad is gamepad1 and the
                        // next gamepad2.
                        string name = "gamepad" + devices.Count;
                        devices[name] = InputSystem.AddDevice<Gamepad>();
                        Console.WriteLine("plugged " + name);
                        break;
                    case "click":
                        Host.Click(words[1]);
                        break;
                    case "show":
                        Console.Write(Host.Show());
                        break;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is KeyNotFoundException || e is IndexOutOfRangeException || e is FormatException)
            {
                // A missing word, an unknown device name or a bad number ends up here and the loop
                // goes on; any other exception still ends the program.
                Console.WriteLine("not understood: " + line);
            }
        }
    }
}
