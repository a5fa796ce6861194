// The start: does the engine's part. It builds the "Menu" and "Netgame" scenes in code as the
// editor's scenes hold them (art is left blank), runs frames in real time, and reads user input from
// standard input, one action a line: "click <button name>", "key <KeyCode> [seconds]", "quit",
// and "show", which prints where the players and cameras are, as a look at the screen would.
// Started with the scene name Netgame, it opens that scene for local play.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Menu";
        SceneManager.sceneLoaded += (loaded, mode) => Scenes.Build(loaded.name, false);
        Scenes.Build(scene, scene == "Netgame");

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
        }) { IsBackground = true }.Start();

        var releases = new List<(KeyCode key, double at)>();
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (true)
        {
            while (lines.TryTake(out string line))
            {
                string[] words = line.Trim().Split(' ', 2);
                if (words[0] == "quit")
                    Environment.Exit(0);
                if (words[0] == "show")
                {
                    foreach (var shown in UnityEngine.Object.FindObjectsOfType<Player>())
                        Console.WriteLine(shown.name + " at " + shown.transform.position + ", base " + (shown.playerBase ? shown.playerBase.name : "none"));
                    foreach (var shown in UnityEngine.Object.FindObjectsOfType<Camera>().Where(c => c.GetComponent<CamController>()))
                        Console.WriteLine(shown.name + " viewport " + shown.rect);
                }
                else if (words[0] == "click" && words.Length > 1)
                {
                    Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1] && b.interactable && b.enabled);
                    if (button != null)
                        button.onClick.Invoke();
                    else
                        Console.WriteLine("No button " + words[1]);
                }
                else if (words[0] == "key" && words.Length > 1)
                {
                    string[] parts = words[1].Split(' ');
                    if (Enum.TryParse(parts[0], out KeyCode key))
                    {
                        Input.SetKey(key, true);
                        double seconds = parts.Length > 1 ? double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 0.1;
                        releases.Add((key, clock.Elapsed.TotalSeconds + seconds));
                    }
                }
            }
            double now = clock.Elapsed.TotalSeconds;
            foreach (var release in releases.Where(r => r.at <= now).ToList())
            {
                Input.SetKey(release.key, false);
                releases.Remove(release);
            }
            EngineHost.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            Thread.Sleep(15);
        }
    }
}
