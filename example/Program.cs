/*
 * Turns standard input into play. Main loads the scene once, then splits each line on spaces into
 * a command and one argument, ignoring any further words, and hands them to Run. Run either
 * advances game time in 60 Hz frames, presses a key for one frame, taps an object found by name,
 * or prints every object through Show. Time moves only inside Run, so the game stands still
 * between commands.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: loads the ship's scene, then takes the player's commands from standard input,
/// one a line, until the input ends.
/// </summary>
static class Program
{
    const float FrameTime = 1 / 60f;

    static void Main()
    {
        Scene.Load();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var command = words.Length > 0 ? words[0] : string.Empty;
            var argument = words.Length > 1 ? words[1] : string.Empty;
            if (!Run(command, argument))
            {
                Console.WriteLine("unknown: " + line + " (wait S, click NAME, key P, key L, show)");
            }
        }
    }

    static bool Run(string command, string argument)
    {
        switch (command)
        {
            // An argument that does not parse as a float skips this case, so Run returns false and
            // the usage hint is printed. The seconds are rounded to whole frames: wait 2 gives 2 /
            // (1/60) = 120 frames, and wait 0.005 gives 0.3, which rounds to no frame.
            case "wait" when float.TryParse(argument, out var seconds):
                // Game time only: the frames run with no real waiting.
                for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
                {
                    Engine.RunFrame(FrameTime);
                }
                return true;
            case "click":
                return Click(argument);
            // The key is queued and then a single frame runs, so Input.GetKeyDown reports it
            // during that frame's Update only. Any other key falls through as unknown.
            case "key" when argument == "P" || argument == "L":
                Engine.PressKey(Enum.Parse<KeyCode>(argument));
                Engine.RunFrame(FrameTime);
                return true;
            case "show":
                Show();
                return true;
        }
        // A blank line counts as handled, so it prints no usage hint.
        return command == string.Empty;
    }

    /// <summary>The player's tap on a button, the heat-shield screen or a comet.</summary>
    static bool Click(string name)
    {
        var target = GameObject.Find(name);
        var button = target?.GetComponent<Button>();
        var screen = target?.GetComponent<HeatShieldPress>();
        var comet = target?.GetComponent<Comet>();
        // Find gives the first object of that name. A button wins over the screen, and the screen
        // over a comet. A button that is unlit or powered off ignores the tap, yet the click still
        // counts as known.
        if (button != null)
        {
            button.Pressed();
        }
        else if (screen != null)
        {
            screen.PressedScreen();
        }
        else if (comet != null)
        {
            comet.BlowUp();
        }
        return button != null || screen != null || comet != null;
    }

    /// <summary>The screen as text, one line an object.</summary>
    static void Show()
    {
        foreach (var gameObject in Engine.Objects)
        {
            var shown = true;
            // The object counts as shown only when it and every ancestor up to the root are
            // active, so a child of an inactive panel prints hidden.
            for (var transform = gameObject.transform; transform != null; transform = transform.parent)
            {
                shown &= transform.gameObject.activeSelf;
            }
            var line = gameObject.name + (shown ? " shown " : " hidden ") + gameObject.transform.position;
            var angle = gameObject.transform.rotation.eulerAngles.z;
            if (angle != 0)
            {
                line += $" z={angle:F1}";
            }
            var text = gameObject.GetComponent<Text>();
            if (text != null)
            {
                line += $" text \"{text.text}\" {text.color}" + (text.enabled ? string.Empty : " hidden");
            }
            var image = gameObject.GetComponent<Image>();
            if (image != null)
            {
                line += " image " + image.color + (image.enabled ? string.Empty : " hidden");
            }
            var particles = gameObject.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                line += particles.isPlaying ? " particles playing" : " particles stopped";
            }
            var light = gameObject.GetComponent<Light>();
            if (light != null)
            {
                line += light.enabled ? " light on" : " light off";
            }
            Console.WriteLine(line);
        }
    }
}
