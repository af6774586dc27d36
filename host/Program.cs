using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WildCity.Host
{
    // The start of the game: does Unity's part. It loads the first scene, runs the frames and takes the player's
    // actions from standard input, one a line ("#" lines are comments):
    //   click NAME [N]    a tap on the named button (the N-th of that name, as screen lists them)
    //   tap [NAME X]      a tap on the game's view, or on the named object at X of its width (0 its left end, 1 its
    //                     right end): a slider is set where the finger goes down
    //   swipe left|right|up|down   a finger moving in steps from down to up
    //   back              the Android back key
    //   home              the Android home key: the app goes to the background and comes back
    //   wait SECONDS      runs the frames of that time
    //   screen            prints the scene, its buttons that can be tapped and its texts
    //   quit
    // It ends at quit, at the end of the input or when the game quits. The game's log goes to standard output.
    public static class Program
    {
        static readonly Vector2 TouchPoint = new Vector2(540f, 400f);
        const int SwipeSteps = 5;

        public static int Main(string[] args)
        {
            string data = "wildcity-data";
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--data") data = args[i + 1];
            Application.SetPersistentDataPath(Path.GetFullPath(data));

            Scenes.Register();
            SceneManager.LoadScene("LoadingInitial");
            EngineLoop.Step();
            string line;
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                Act(line);
            }
            return 0;
        }

        static void Act(string line)
        {
            var parts = line.Split(new[] { ' ' }, 2);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            float seconds;
            switch (parts[0])
            {
                case "click":
                    if (!Click(argument)) Console.WriteLine("> no button '" + argument + "' to tap");
                    EngineLoop.Step();
                    break;
                case "tap":
                    if (argument.Length == 0) Touch(TouchPoint, Vector2.zero);
                    else if (!TapAt(argument)) Console.WriteLine("> tap, or tap NAME X with X from 0 to 1");
                    break;
                case "swipe":
                    var directions = new Dictionary<string, Vector2>
                    {
                        { "left", new Vector2(-1f, 0f) }, { "right", new Vector2(1f, 0f) }, { "up", new Vector2(0f, 1f) }, { "down", new Vector2(0f, -1f) }
                    };
                    if (directions.ContainsKey(argument)) Touch(TouchPoint, directions[argument] * 300f);
                    else Console.WriteLine("> swipe left, right, up or down");
                    break;
                case "home":
                    EngineLoop.SendApplicationPause(true);
                    EngineLoop.Step();
                    EngineLoop.SendApplicationPause(false);
                    EngineLoop.Step();
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    EngineLoop.Step();
                    break;
                case "wait":
                    if (!float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        Console.WriteLine("> wait SECONDS");
                        break;
                    }
                    float end = Time.unscaledTime + seconds - EngineLoop.FrameTime * 0.5f;
                    while (Time.unscaledTime < end && !Application.QuitRequested) EngineLoop.Step();
                    break;
                case "screen":
                    PrintScreen();
                    break;
                default:
                    Console.WriteLine("> unknown action: " + line);
                    break;
            }
        }

        // A finger down at a point, then up after moving by delta in steps, a frame each (none: a tap).
        static void Touch(Vector2 point, Vector2 delta)
        {
            Input.AddTouch(0, point, TouchPhase.Began);
            EngineLoop.Step();
            for (int i = 1; delta != Vector2.zero && i < SwipeSteps; i++)
            {
                Input.AddTouch(0, point + delta * i / SwipeSteps, TouchPhase.Moved);
                EngineLoop.Step();
            }
            Input.AddTouch(0, point + delta, TouchPhase.Ended);
            EngineLoop.Step();
        }

        // "NAME X": a tap on the named object, at X of its width from its left end and half its height.
        static bool TapAt(string argument)
        {
            int space = argument.LastIndexOf(' ');
            float x;
            if (space < 0 || !float.TryParse(argument.Substring(space + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)) return false;
            var target = GameObject.Find(argument.Substring(0, space));
            if (target == null || !(target.transform is RectTransform)) return false;
            var corners = new Vector3[4];
            ((RectTransform)target.transform).GetWorldCorners(corners);
            Touch(Vector2.Lerp((corners[0] + corners[1]) * 0.5f, (corners[2] + corners[3]) * 0.5f, x), Vector2.zero);
            return true;
        }

        // "NAME N": the N-th button of that name as screen lists them; otherwise the first of that name.
        static bool Click(string argument)
        {
            int space = argument.LastIndexOf(' '), n;
            if (space < 0 || !int.TryParse(argument.Substring(space + 1), out n)) return EventSystem.Click(argument);
            var named = Buttons().Where(b => b.name == argument.Substring(0, space)).ToList();
            return n >= 1 && n <= named.Count && EventSystem.Click(named[n - 1].gameObject);
        }

        static List<Selectable> Buttons()
        {
            return UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => s.IsActive() && s.IsInteractable() && Reachable(s)).ToList();
        }

        static void PrintScreen()
        {
            Console.WriteLine("> scene: " + SceneManager.GetActiveScene().name);
            // buttons that share a name are numbered and show their texts
            var buttons = Buttons();
            Console.WriteLine("> buttons: " + string.Join(", ", buttons.Select(b => b.name).Distinct().SelectMany(name =>
            {
                var named = buttons.Where(b => b.name == name).ToList();
                return named.Count == 1 ? new[] { name } : named.Select((b, i) => name + " " + (i + 1) + " (" +
                    string.Join(" ", b.GetComponentsInChildren<Text>().Where(t => t.IsActive()).Select(t => t.text.Replace("\n", " ").Trim())) + ")");
            })));
            var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.IsActive() && !string.IsNullOrEmpty(t.text) && OnScreen(Centre(t)));
            Console.WriteLine("> texts: " + string.Join(" | ", texts.Select(t => t.text.Replace("\n", " "))));
        }

        // A tap at the button's centre, on the screen, would reach it (nothing covers it).
        static bool Reachable(Selectable selectable)
        {
            var centre = Centre(selectable);
            if (EventSystem.current == null || !OnScreen(centre)) return false;
            var hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = centre }, hits);
            return hits.Count > 0 && hits[0].gameObject.transform.IsChildOf(selectable.transform);
        }

        static Vector2 Centre(Component c)
        {
            var corners = new Vector3[4];
            ((RectTransform)c.transform).GetWorldCorners(corners);
            return (corners[0] + corners[2]) * 0.5f;
        }

        static bool OnScreen(Vector2 point)
        {
            return point.x >= 0 && point.y >= 0 && point.x <= Screen.width && point.y <= Screen.height;
        }
    }
}
