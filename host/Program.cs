/*
 * Drives a GameScene from standard input, one command per line, skipping blank lines and lines
 * starting with #. After every command, even a failing one, Report prints what differs from the
 * previous snapshot. The first Report records a baseline silently, and seen carries each watched
 * value between calls. Sounds print as they are queued, through a subscription made before any
 * command runs, so they appear ahead of that command's change lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// Plays the game from typed commands, one a line, and prints what changed: UI texts, objects shown or
/// hidden, player values and sounds.
/// </summary>
public static class Program
{
    static GameScene scene;
    /// <summary>
    /// Keyed by the watched object: a Transform, a Text, Slider, Animator or skeleton component, a
    /// FieldInfo, or the string "menu". Each entry holds the last recorded value.
    /// </summary>
    static readonly Dictionary<object, string> seen = new Dictionary<object, string>();

    public static int Main()
    {
        scene = new GameScene();
        var player = scene.Get<PlayerData>();
        AudioController.Instance.Played.Subscribe(e => Console.WriteLine("sound " + e.Name));
        Report(false);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // Reflection wraps exceptions thrown inside invoked methods, so the inner message is
            // printed when there is one.
            try { Run(words, player); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
            Report(true);
        }
        scene.Dispose();
        return 0;
    }

    static void Run(string[] w, PlayerData player)
    {
        switch (w[0])
        {
            case "wait":
                // FPS defaults to 60. The tick count is seconds times FPS, rounded, with a minimum
                // of one: wait 0.5 runs 30 ticks of 1/60, and wait 0.001 still runs one.
                float seconds = Number(w[1]), fps = w.Length > 2 ? Number(w[2]) : 60;
                for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds * fps)); i++) EngineLoop.Tick(1 / fps);
                break;
            case "tap":
                // One 1/60 tick, with N passed along, or 1 if no N is given.
                EngineLoop.Tick(1 / 60f, w.Length > 1 ? int.Parse(w[1]) : 1);
                break;
            case "click":
                // Takes only the first button with that exact name that is active in hierarchy. A
                // button found but not interactable is silently ignored.
                var button = scene.Root.GetComponentsInChildren<Button>(true).FirstOrDefault(b => b.name == w[1] && b.gameObject.activeInHierarchy);
                if (button == null) Console.WriteLine("no button " + w[1] + " on screen");
                else if (button.interactable) button.onClick.Invoke();
                break;
            case "open":
                // Enum.Parse here is case-sensitive, so an unknown or miscased menu name throws
                // and is printed as an error.
                scene.Get<UIState>().OpenMenu((Menu)Enum.Parse(typeof(Menu), w[1]));
                break;
            case "show":
            case "hide":
                // GameScene.Find includes inactive nodes, so a hidden node can be shown. When
                // names repeat, the first node in the tree is used.
                var node = scene.Find(w[1]);
                if (node == null) Console.WriteLine("no object " + w[1]);
                else node.SetActive(w[0] == "show");
                break;
            case "pause":
            case "resume":
                EngineLoop.Pause(w[0] == "pause");
                break;
            case "login":
                scene.Get<FacebookService>().LogIn();
                break;
            case "logout":
                scene.Get<FacebookService>().LogOut();
                break;
            case "set":
                // A path starting with a service's name (GameService.TotalEarningsPerSecond) sets a value
                // that the rest of the game produces; any other path is a PlayerData value.
                string[] path = w[1].Split('.');
                // This finds only a type without a namespace in PlayerData's assembly, and a
                // PlayerData field of the same name wins. Level.LevelNumber goes to the player
                // even if a type named Level exists.
                Type service = typeof(PlayerData).Assembly.GetType(path[0]);
                if (typeof(PlayerData).GetField(path[0]) == null && service != null)
                    SetValue(typeof(GameScene).GetMethod("Get").MakeGenericMethod(service).Invoke(scene, null), path.Skip(1).ToArray(), string.Join(" ", w.Skip(2)));
                else
                    SetValue(player, path, string.Join(" ", w.Skip(2)));
                break;
            default:
                Console.WriteLine("commands: wait S [FPS], tap N, click NAME, open MENU, show NAME, hide NAME, pause, resume, login, logout, set FIELD VALUE");
                break;
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Sets a PlayerData value by path (Level.LevelNumber, Avatar.DisplayName, PrestigesDone...).</summary>
    static void SetValue(object target, string[] path, string text)
    {
        // Each path step is a public field. A missing name throws ArgumentException, and a null
        // value met before the last step throws when its type is read.
        FieldInfo field = target.GetType().GetField(path[0]) ?? throw new ArgumentException("no field " + path[0]);
        object value = field.GetValue(target);
        if (path.Length > 1) { SetValue(value, path.Skip(1).ToArray(), text); return; }
        // A field holding an object with a Value property, such as a reactive property, is set
        // through Value. A field holding null falls back to the field's declared type.
        PropertyInfo reactive = value?.GetType().GetProperty("Value");
        Type type = reactive?.PropertyType ?? field.FieldType;
        // A BigDouble is parsed as a double first, so 1e30 becomes mantissa 1, exponent 30. Enums
        // ignore case, and all other types go through Convert with invariant culture. The text is
        // the remaining words joined by single spaces.
        object parsed = type == typeof(BigDouble) ? new BigDouble(double.Parse(text, CultureInfo.InvariantCulture))
            : type.IsEnum ? Enum.Parse(type, text, true)
            : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        if (reactive != null) reactive.SetValue(value, parsed);
        else field.SetValue(target, parsed);
    }

    static void Report(bool print)
    {
        var now = new List<(object key, string label, string value)>();
        foreach (Transform t in scene.Root.GetComponentsInChildren<Transform>(true))
        {
            // Every node gets a shown/hidden entry from its own flag, even inside a hidden parent.
            now.Add((t, t.name, t.gameObject.activeSelf ? "shown" : "hidden"));
            // Components are read only on nodes active in hierarchy. Text changed while hidden is
            // therefore reported once the node is shown, if it differs from the last recorded
            // value.
            if (!t.gameObject.activeInHierarchy) continue;
            foreach (Text text in t.gameObject.GetComponents<Text>())
                now.Add((text, t.parent.name + "." + t.name, '"' + text.text + '"'));
            foreach (Slider slider in t.gameObject.GetComponents<Slider>())
                now.Add((slider, t.name, slider.value.ToString("0.00", CultureInfo.InvariantCulture)));
            foreach (Animator animator in t.gameObject.GetComponents<Animator>())
                now.Add((animator, t.name + " trigger", animator.Triggers.LastOrDefault()));
            foreach (SkeletonAnimation skeleton in t.gameObject.GetComponents<SkeletonAnimation>())
                now.Add((skeleton, t.name + " clip", skeleton.state.GetCurrent(0)?.Animation.Name));
        }
        var player = scene.Get<PlayerData>();
        now.Add(("menu", "menu", scene.Get<UIState>().MenuOpen.Value.ToString()));
        foreach (FieldInfo f in typeof(PlayerData).GetFields().Concat(typeof(Level).GetFields()))
        {
            object owner = f.DeclaringType == typeof(Level) ? player.Level : player;
            PropertyInfo reactive = f.GetValue(owner)?.GetType().GetProperty("Value");
            // Only non-generic Value types are kept, so reactive lists are skipped. BigDouble
            // values print through their ToString, so 1234 shows as 1.23K.
            if (reactive != null && !reactive.PropertyType.IsGenericType) now.Add((f, "player." + f.Name, Convert.ToString(reactive.GetValue(f.GetValue(owner)), CultureInfo.InvariantCulture)));
        }
        // Each object tells of its own SetActive, so one hidden with its parent is told of once, at the parent.
        foreach (var (key, label, value) in now)
        {
            bool known = seen.TryGetValue(key, out string before);
            seen[key] = value;
            // The first sighting is only recorded when print is false. Later, a value prints when
            // it changes. A node seen for the first time prints no shown/hidden line, while a new
            // component's first non-null value does print.
            if (!print || before == value || (!known && key is Transform)) continue;
            Console.WriteLine(label + ": " + value);
        }
    }
}
