// The Unity player's part: makes the boot scene's object, runs frames and reads the commands of standard input.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    static void Main(string[] args)
    {
        // the player's working folder holds what the game writes by relative path
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.SetCurrentDirectory(Application.persistentDataPath);
        var boot = new GameObject("Bootstrap");
        // The calibrator bootstrap is chosen when any argument equals "ComfortCalibrator" exactly;
        // every other run gets the game's bootstrap.
        if (Array.IndexOf(args, "ComfortCalibrator") >= 0)
        {
            boot.AddComponent<TELDANEX.ComfortCalibrator.ComfortCalibratorBootstrap>();
        }
        else
        {
            boot.AddComponent<GameBootstrap>();
        }
        Engine.Step();
        string line;
        // Console.ReadLine returns null at the end of standard input, so the loop stops there as
        // well as when a quit has been requested.
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Words are split on single spaces with empty entries dropped, so repeated spaces are
            // harmless and a blank line gives no words at all.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                continue;
            }
            switch (w[0])
            {
                case "frames": Engine.Run(int.Parse(w[1])); break;
                case "press": SetButton(w[1], true); break;
                case "release": SetButton(w[1], false); break;
                // Axis values parse with the invariant culture, so "0.5" reads the same whatever
                // the system locale.
                case "axis": SetAxis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture)); break;
                case "screen": Screen(); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        // When input ends without a quit command, the player is still told to quit.
        if (!Engine.quitRequested)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Exact, case-sensitive match of name against the value of each public field of InputNames,
    /// read from the InputReader.INAMES instance.
    /// </summary>
    static bool IsAction(string name)
    {
        foreach (FieldInfo f in typeof(InputNames).GetFields())
        {
            if ((string)f.GetValue(InputReader.INAMES) == name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Action names go to Rewired player 0; any other name that parses as a KeyCode (for example
    /// "Space", or a plain number) is set on Input, and names that are neither also go to Rewired.
    /// </summary>
    static void SetButton(string name, bool down)
    {
        KeyCode key;
        if (!IsAction(name) && Enum.TryParse(name, out key))
        {
            Input.SetKey(key, down);
        }
        else
        {
            Rewired.ReInput.SetButton(0, name, down);
        }
    }

    static void SetAxis(string name, float value)
    {
        if (IsAction(name))
        {
            Rewired.ReInput.SetAxis(0, name, value);
        }
        else
        {
            Input.SetAxis(name, value);
        }
    }

    static void Screen()
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text))
            {
                // Newlines become " / " so each text stays on one output line, after its hierarchy
                // path such as Canvas/Menu/Title.
                Console.WriteLine(Path(t.transform) + ": " + t.text.Replace("\n", " / "));
            }
        }
        GameObject sel = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        Console.WriteLine("selected: " + (sel != null ? Path(sel.transform) : "none"));
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
