using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game and plays it from typed commands, one a line, in place of the touch screen and
/// the keys: tap, swipe DX, esc, wait S, restart, show, quit.
/// </summary>
public static class Program
{
    static readonly Vector3 center = new Vector3(540, 960, 0);

    public static void Main(string[] args)
    {
        int seed = args.Length > 1 && args[0] == "--seed" ? int.Parse(args[1]) : Environment.TickCount;
        GameScene.Build(seed);
        // The ready screen as a player first sees it: the course is built over the first frames.
        Engine.Run(0.5f);
        Show();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == "") continue;
            if (!Play(line)) Console.WriteLine("commands: tap, swipe DX, esc, wait S, restart, show, quit");
            else Show();
        }
        if (Application.quitRequested) Console.WriteLine("The game quit.");
    }

    /// <summary>Plays one command; false for a command it does not know.</summary>
    public static bool Play(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number() => float.Parse(words[1], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "tap":
                Press(center);
                Release(center);
                return true;
            case "swipe" when words.Length == 2:
                Press(center);
                for (int i = 1; i <= 5; i++) Press(center + new Vector3(Number() * i / 5, 0, 0));
                Release(center + new Vector3(Number(), 0, 0));
                return true;
            case "esc":
                Input.ReleaseKey(KeyCode.Escape);
                Engine.Frame();
                return true;
            case "wait" when words.Length == 2:
                Engine.Run(Number());
                return true;
            case "restart":
                // The button's click handler, where the button is shown.
                if (GUiController.Instance.button_Restart.activeInHierarchy) GUiController.Instance.WhenGameRestart();
                else Console.WriteLine("The restart button is not shown.");
                Engine.Frame();
                return true;
            case "show":
                return true;
            default:
                return false;
        }
    }

    static void Press(Vector3 at)
    {
        Input.SetMouse(true, at);
        Engine.Frame();
    }

    static void Release(Vector3 at)
    {
        Input.SetMouse(false, at);
        Engine.Frame();
    }

    static void Show()
    {
        var ui = GUiController.Instance;
        Console.WriteLine("== " + new[] { "main", "in game", "result" }[ui.sceneStatus] + " screen ==");
        foreach (var text in Engine.ActiveComponents<TMP_Text>().Where(t => t.color.a > 0 && t.text != ""))
            Console.WriteLine("  " + text.gameObject.name + ": " + text.text.Replace("\n", " "));
        if (ui.progressBar.gameObject.activeInHierarchy)
            Console.WriteLine($"  progress: {ui.progressBar.value} of {ui.progressBar.minValue}..{ui.progressBar.maxValue}" +
                              $", bar fill {ui.GetComponent<ProgressBar>().fillProduct.fillAmount:F2}");
        var ball = GPlayerSpawner.Instance.nowPlayer;
        if (ball) Console.WriteLine("  ball at " + ball.transform.position);
        if (Engine.soundsStarted.Count > 0) Console.WriteLine("  sounds: " + string.Join(", ", Engine.soundsStarted));
        Engine.soundsStarted.Clear();
    }
}
