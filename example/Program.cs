// Plays the engine's part: loads the Menu, then runs frames for the commands typed on standard input
// and prints a status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Register has to run before the first Frame, which builds the loaded scene by looking up its
    /// builder in Engine.scenes by name.
    /// </summary>
    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        Engine.Frame();
        Console.WriteLine(Status());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Run(line);
            Console.WriteLine(Status());
        }
    }

    // hold KEYS SECONDS | wait SECONDS | mouse X Y | scene NAME
    public static void Run(string command)
    {
        // An empty line or an unknown command matches no case and only gets a status line; a
        // missing argument throws IndexOutOfRangeException, and an unknown key name makes
        // Enum.Parse throw.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "hold":
                // For "hold Space+D 0.5" the keys stay down for the counted frames, then one frame
                // runs with none held, so that frame sees them in Input.before but not in
                // Input.now.
                Engine.keys = new HashSet<KeyCode>(words[1].Split('+').Select(k => Enum.Parse<KeyCode>(k)));
                Frames(words[2]);
                Engine.keys.Clear();
                Engine.Frame();
                break;
            case "wait":
                Engine.keys.Clear();
                Frames(words[1]);
                break;
            case "mouse":
                Engine.mouse = new Vector3(Number(words[1]), Number(words[2]), 0);
                break;
            case "scene":
                // The menu button: the ChangeScene of the Canvas's ScenChanger.
                GameObject.Find("Canvas")?.GetComponent<ScenChanger>()?.ChangeScene(words[1]);
                // Frame loads a pending scene only at its end, so this frame is what swaps it;
                // with no active Canvas or no ScenChanger the line above does nothing.
                Engine.Frame();
                break;
        }
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static void Frames(string seconds)
    {
        // The count is seconds over Time.deltaTime, rounded: with a deltaTime of 0.02, "wait 0.5"
        // runs 0.5 / 0.02 = 25 frames, and zero or negative seconds run none.
        for (int i = 0; i < Math.Round(Number(seconds) / Time.deltaTime); i++)
        {
            Engine.Frame();
        }
    }

    public static string Status()
    {
        string status = SceneManager.GetActiveScene().name + " " + Time.timeSinceLevelLoad.ToString("0.00") + "s";
        var canvas = GameObject.Find("Canvas");
        var hunger = canvas == null ? null : canvas.GetComponent<HungerSystem>();
        // No HungerSystem on an active Canvas, as in the Menu, gives only the scene name and the
        // time since load.
        if (hunger == null)
        {
            return status;
        }
        var soldiers = GameObject.FindGameObjectsWithTag("enemy");
        var ridden = soldiers.FirstOrDefault(s => s.GetComponent<EnemyController>().isPlayerControlled);
        string place = ridden != null ? "riding " + ridden.name : hunger.move.isGrounded ? "on a surface" : "in the air";
        string round = !hunger.isOver ? "on" : hunger.wonPanel.activeSelf ? "won" : "lost";
        return status + " | creature " + hunger.move.transform.position + " " + place + " | satiety " + hunger.satietyScore.ToString("0.0")
            + " | soldiers " + string.Join(" ", soldiers.Select(s => s.name + (s.GetComponent<EnemyController>().isFaceRight ? " > " : " < ") + s.transform.position)) + " | camera " + Camera.main.transform.position + " | round " + round;
    }
}
