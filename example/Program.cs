// The example: does the engine's part for either game. It loads the game's scene, runs its frames and
// turns commands read from standard input, one a line, into touches, pointer messages and button presses.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Main and Play.Run together form a line-driven loop: one scene is chosen and loaded, its first
/// frame is run, then each input line is one command whose text result, if any, goes to standard
/// output.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // With no argument the game name is empty, which matches neither scene and ends in the
        // usage message.
        string game = args.Length > 0 ? args[0] : "";
        if (game == "tower")
            Scenes.Tower();
        else if (game == "maze")
            Scenes.Maze();
        else
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- tower|maze");
            // The program exits with status 2, so a script can tell a wrong call from a normal end
            // at the close of input.
            Environment.Exit(2);
        }
        // As in the engine, the scene's first frame runs before any button can be pressed.
        Play.Frames(1);

        string line;
        // The loop ends only when standard input is closed, since ReadLine then returns null.
        while ((line = Console.ReadLine()) != null)
        {
            // A command that throws prints one line and the loop goes on with the next line. This
            // covers a missing word, a number that does not parse, or a method that fails.
            try
            {
                Console.Write(Play.Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine($"cannot do \"{line}\": {e.Message}");
            }
        }
    }
}

public static class Play
{
    /// <summary>
    /// Every frame the commands run advances the engine by a sixtieth of a second.
    /// </summary>
    const float frame = 1 / 60f;
    /// <summary>
    /// This is the screen's middle in pixels, for example (540, 960) on a 1080 by 1920 screen.
    /// </summary>
    static Vector2 centre => new Vector2(Screen.width / 2f, Screen.height / 2f);

    public static string Run(string line)
    {
        // Runs of spaces count as one. A blank line gives no words, so FirstOrDefault is null and
        // the command does nothing.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w.FirstOrDefault())
        {
            case null: break;
            case "frames": Frames(int.Parse(w[1])); break;
            case "call": Call(w[1], w[2], w.Length > 3 ? w[3] : null); break;
            case "toggle": Toggle(); break;
            case "swipe": Swipe(Number(w[1]), Number(w[2])); break;
            case "pinch": Pinch(Number(w[1])); break;
            case "pull": Pull(int.Parse(w[1]), int.Parse(w[2]), Number(w[3])); break;
            case "slider": Slider(Number(w[1])); break;
            // Only show returns text; every other command returns an empty string, so Main writes
            // nothing for it.
            case "show": return Show();
            default: throw new FormatException("no such command");
        }
        return "";
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame(frame);
    }

    // What a button does: calls the public method of the scene's component of that type.
    public static void Call(string type, string method, string arg = null)
    {
        // The type is looked up by full name in the assembly that holds gameController, so it must
        // be one of the game's own types.
        Type t = typeof(gameController).Assembly.GetType(type) ?? throw new ArgumentException("no type " + type);
        Object target = Object.FindObjectOfType(t) ?? throw new ArgumentException("no " + type + " on the screen");
        // GetMethod finds the public method by name only; a name with several overloads makes it
        // throw AmbiguousMatchException.
        MethodInfo m = t.GetMethod(method) ?? throw new ArgumentException("no method " + method);
        // The one text argument, if given, is converted to each parameter's type. For example,
        // "call X M 3" passes 3 to a method taking one int. Without an argument, each parameter
        // gets its declared default.
        object[] args = m.GetParameters().Select(p => arg != null ? Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
        try
        {
            m.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            // The exception the method itself threw is rethrown, so Main prints its message rather
            // than the reflection wrapper's.
            throw e.InnerException;
        }
        Engine.Frame(frame);
    }

    // Flips the play-alone toggle, whose change calls ChangePlayAlone.
    public static void Toggle()
    {
        interfaceController ui = Object.FindObjectOfType<interfaceController>();
        // A hidden toggle cannot be pressed by a player, so the command refuses it.
        if (!ui.playAlone.gameObject.activeInHierarchy)
            throw new InvalidOperationException("the play-alone toggle is hidden");
        ui.playAlone.isOn = !ui.playAlone.isOn;
        ui.ChangePlayAlone();
        Engine.Frame(frame);
    }

    public static void Swipe(float dx, float dy)
    {
        // dx and dy are percentages of the screen: four steps of dx·width/400 move dx·width/100 in
        // all. On a 1080-wide screen, "swipe 50 0" steps 135 px four times, 540 px in total.
        Vector2 at = centre, step = new Vector2(dx * Screen.width / 400f, dy * Screen.height / 400f);
        Touches(Finger(at, new Vector2(), TouchPhase.Began));
        for (int i = 0; i < 4; i++)
            Touches(Finger(at += step, step, TouchPhase.Moved));
        Touches(Finger(at, new Vector2(), TouchPhase.Ended));
        // The last frame has no touches, so the touch count drops back to zero before the next
        // command.
        Touches();
    }

    public static void Pinch(float distance)
    {
        // The fingers start 200 px apart. Each moves distance/8 per step over four steps, so the
        // gap grows by distance. For example, "pinch 80" takes it from 200 to 280 px; a negative
        // distance brings the fingers together.
        Vector2 half = new Vector2(100, 0), step = new Vector2(distance / 8, 0);
        Touches(Finger(centre - half, new Vector2(), TouchPhase.Began), Finger(centre + half, new Vector2(), TouchPhase.Began));
        for (int i = 0; i < 4; i++)
        {
            half += step;
            Touches(Finger(centre - half, step * -1, TouchPhase.Moved), Finger(centre + half, step, TouchPhase.Moved));
        }
        Touches(Finger(centre - half, new Vector2(), TouchPhase.Ended), Finger(centre + half, new Vector2(), TouchPhase.Ended));
        Touches();
    }

    // Presses on the tower block at that floor and place, drags the pointer and lets go.
    public static void Pull(int floor, int place, float dx)
    {
        GameObject block = GameObject.FindGameObjectsWithTag("block").FirstOrDefault(b =>
            b.GetComponent<blockController>().floorIndex == floor && b.GetComponent<blockController>().floorPos == place && !b.GetComponent<blockController>().falling)
            ?? throw new ArgumentException($"no block at floor {floor}, place {place}");
        // The press starts at the screen centre wherever the block is, because blockController
        // moves it only by the pointer's horizontal travel since the last message.
        Vector2 at = centre;
        Input.mousePosition = at;
        block.SendMessage("OnMouseDown");
        Engine.Frame(frame);
        for (int i = 0; i < 4; i++)
        {
            // dx is spread over four drags. blockController counts a screen width as ten units, so
            // on a 1080-wide screen dx 324 moves the block 3 units. That is its length in Scenes,
            // so it is free at release.
            at.x += dx / 4;
            Input.mousePosition = at;
            block.SendMessage("OnMouseDrag");
            Engine.Frame(frame);
        }
        block.SendMessage("OnMouseUp");
        Engine.Frame(frame);
    }

    // Presses the height slider at p of its height, 0 its top and 1 its bottom, then lets go.
    public static void Slider(float p)
    {
        heightController slider = Object.FindObjectOfType<heightController>() ?? throw new InvalidOperationException("the height slider is hidden");
        RectTransform rt = (RectTransform)slider.transform;
        // rt.position is the slider's centre on screen, and y moves up by height·(0.5 − p). The
        // tower slider is centred at y 960 and is 1000 tall, so p 0.25 presses at y 1210.
        Input.mousePosition = new Vector3(rt.position.x, rt.position.y + rt.rect.height * (0.5f - p));
        PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        slider.OnPointerDown(data);
        // The press is held for two frames before it is released.
        Frames(2);
        slider.OnPointerUp(data);
        Engine.Frame(frame);
    }

    static Touch Finger(Vector2 at, Vector2 delta, TouchPhase phase) => new Touch { position = at, deltaPosition = delta, phase = phase };

    static void Touches(params Touch[] touches)
    {
        // Each call replaces the whole touch set. The mouse position follows the first finger, so
        // code that reads the pointer sees the same point.
        Input.touches = touches;
        if (touches.Length > 0)
            Input.mousePosition = touches[0].position;
        Engine.Frame(frame);
    }

    // What the screen would show.
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        Print(Scenes.canvas, "", s);
        // Only the maze scene has an object tagged Player, so the report shows the player for the
        // maze and the block count for the tower.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            Color color = player.GetComponent<Renderer>().material.color;
            GameObject[] floors = GameObject.FindGameObjectsWithTag("floorColor");
            // A floor counts as painted when its colour exactly equals the player's, which is the
            // colour controls paints with.
            s.AppendLine($"player at ({player.transform.position.x}, {player.transform.position.z}), painted {floors.Count(f => f.GetComponent<Renderer>().material.color.Equals(color))} of {floors.Length} floors");
        }
        else
            s.AppendLine("blocks: " + GameObject.FindGameObjectsWithTag("block").Length);
        s.AppendLine($"camera at {Camera.main.transform.position}, field of view {Camera.main.fieldOfView:F1}");
        s.AppendLine("banner: " + (BannerView.onScreen != null ? "shown" : "none") + ", interstitials shown: " + InterstitialAd.shownCount);
        return s.ToString();
    }

    /// <summary>
    /// Print walks the tree depth first with two spaces more per level. An inactive object is
    /// skipped together with everything under it.
    /// </summary>
    static void Print(Transform parent, string indent, StringBuilder s)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject go = parent.GetChild(i).gameObject;
            if (!go.activeSelf)
                continue;
            Text text = go.GetComponent<Text>();
            Selectable control = go.GetComponent<Selectable>();
            // A toggle shows [x] when on and [ ] when off; a control that is not interactable is
            // marked (disabled).
            s.AppendLine(indent + go.name + (text != null ? ": " + text.text : "") + (control != null && !control.interactable ? " (disabled)" : "")
                + (go.GetComponent<Toggle>() != null ? (go.GetComponent<Toggle>().isOn ? " [x]" : " [ ]") : ""));
            Print(go.transform, indent + "  ", s);
        }
    }
}
