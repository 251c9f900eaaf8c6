using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine host: loads the scene named on the command line (default 0, the hub), then plays it
/// from commands on standard input and prints one status line after each.
///   ACTION                        press a Rewired action for one frame (Jump, Attack, Submit, ...)
///   ACTION=VALUE [...] SECONDS    hold action values for that long (Horizontal=1 Glide=1 0.5); a bare
///                                 ACTION among them is pressed once meanwhile (Glide=1 Attack 0.5)
///   wait SECONDS                  run with no input
///   key KEYCODE                   press a keyboard key for one frame (F8, Q, Space, ...)
///   controller TYPE               make Keyboard or Joystick the last active controller
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.buildIndex);
        Host.LoadScene(args.Length > 0 ? int.Parse(args[0]) : 0);
        Console.WriteLine(Status());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            try
            {
                Play(words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                Console.WriteLine("? " + line + ": " + e.Message);
                continue;
            }
            Console.WriteLine(Status());
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static void Play(string[] words)
    {
        if (words[0] == "wait")
        {
            Host.Run(Number(words[1]));
        }
        else if (words[0] == "key")
        {
            Host.PressKey(Enum.Parse<KeyCode>(words[1]));
            Host.Step();
        }
        else if (words[0] == "controller")
        {
            Host.SetController(Enum.Parse<Rewired.ControllerType>(words[1]));
            Host.Step();
        }
        else if (words.Length == 1)
        {
            Host.SetAction(words[0], 1f);
            Host.Step();
            Host.SetAction(words[0], 0f);
            Host.Step();
        }
        else
        {
            List<string> held = new List<string>(), pressed = new List<string>();
            for (int i = 0; i < words.Length - 1; i++)
            {
                string[] pair = words[i].Split('=');
                if (pair.Length == 1)
                {
                    pressed.Add(pair[0]);
                    continue;
                }
                Host.SetAction(pair[0], Number(pair[1]));
                held.Add(pair[0]);
            }
            float seconds = Number(words[words.Length - 1]);
            if (pressed.Count > 0)
            {
                // A bare action is pressed for one frame once the held values have acted for one.
                Host.Step();
                pressed.ForEach(action => Host.SetAction(action, 1f));
                Host.Step();
                pressed.ForEach(action => Host.SetAction(action, 0f));
                seconds -= 2 / 60f;
            }
            Host.Run(seconds);
            held.ForEach(action => Host.SetAction(action, 0f));
            Host.Step();
        }
    }

    public static string Status()
    {
        StringBuilder line = new StringBuilder();
        line.AppendFormat(CultureInfo.InvariantCulture, "t={0:0.00} scene={1}", Time.time, SceneManager.GetActiveScene().buildIndex);
        if (Scenes.Player)
        {
            line.Append(" player=" + Scenes.Player.transform.position + " health=" + Scenes.Player.GetComponent<Health>().currentHealth);
        }
        GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
        if (game)
        {
            line.AppendFormat(" coins={0} platinum={1} crystals={2}{3}", game.currentCoins, game.platinumCoins, game.currentCrystals, game.gamePaused ? " paused" : "");
        }
        if (Scenes.Events && Scenes.Events.currentSelectedGameObject)
        {
            line.Append(" selected=" + Scenes.Events.currentSelectedGameObject.name);
        }
        List<string> shown = new List<string>();
        foreach (KeyValuePair<string, GameObject> panel in Scenes.Panels)
        {
            if (panel.Value && panel.Value.activeInHierarchy)
            {
                shown.Add(panel.Key);
            }
        }
        line.Append(shown.Count > 0 ? " shown=" + string.Join(",", shown) : "");
        foreach (KeyValuePair<string, TMPro.TextMeshProUGUI> text in Scenes.Texts)
        {
            if (text.Value && text.Value.gameObject.activeInHierarchy && text.Value.text.Length > 0)
            {
                line.Append(" " + text.Key + "=\"" + text.Value.text.Replace("\n", " ") + "\"");
            }
        }
        return line.ToString();
    }
}
