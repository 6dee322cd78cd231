// host/: the Unity host's part: what each scene holds, frames in virtual time, and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Alpha;
using ralnoBex;
using TouchScript;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Start registers and loads the scenes, and Run dispatches typed commands. The touch and
    /// screen commands share FindAll's depth-first walk, so #N counts objects in the order that
    /// screen lists them.
    /// </summary>
    public static class Game
    {
        // The boot scene holds the objects that live from the start; "MainMenu" and "Gameplay" hold one root each.
        public static void Start(string dataPath)
        {
            EngineHost.Reset(dataPath);
            EngineHost.RegisterScene("Boot", () =>
            {
                Object.Instantiate(Resources.Load<GameObject>("uxAssembly"));
                new GameObject("SceneController").AddComponent<SceneController>();
                new GameObject("SceneTranslatorManager").AddComponent<SceneTranslatorManager>();
                GameObject foundation = new GameObject("uxFoundation");
                foundation.AddComponent<uxFoundation>();
                foundation.AddComponent<AppDelegate>();
            });
            EngineHost.RegisterScene("MainMenu", () => new GameObject("MainMenu").AddComponent<MainMenuController>());
            EngineHost.RegisterScene("Gameplay", () => new GameObject("Gameplay").AddComponent<Gameplay>());
            // Only Boot is loaded here; MainMenu and Gameplay are just registered. One frame is
            // run so the boot objects have had a frame before any command.
            EngineHost.LoadScene("Boot");
            EngineHost.RunFrames(1);
        }

        // An object's name, or a path Parent/Child; the active objects only. A name or path ending in #N gives the Nth of them, in the
        // order that screen prints them.
        public static List<GameObject> FindAll(string nameOrPath)
        {
            // A suffix counts only if it parses as an integer. "Button#2" gives nth 2 and the name
            // "Button", while "A#x" keeps the whole text as the name, with nth 0.
            int hash = nameOrPath.LastIndexOf('#'), nth;
            if (hash < 0 || !int.TryParse(nameOrPath.Substring(hash + 1), out nth)) nth = 0;
            else nameOrPath = nameOrPath.Substring(0, hash);
            string[] names = nameOrPath.Split('/');
            if (nth > 0)
                return OnScreen().Where(shown => Matches(shown.transform, names)).Skip(nth - 1).Take(1).Select(shown => shown.transform.gameObject).ToList();
            // Without a positive index, every active match is returned, in AllObjects order rather
            // than screen order.
            return EngineHost.AllObjects.Where(gameObject => gameObject.activeInHierarchy && Matches(gameObject.transform, names)).ToList();
        }

        // The active objects, each with its depth, in the order that screen prints them.
        static IEnumerable<(Transform transform, int depth)> OnScreen()
        {
            return EngineHost.AllObjects.Where(o => o.transform.parent == null && o.activeInHierarchy).SelectMany(o => Below(o.transform, 0));
        }

        /// <summary>
        /// Pre-order walk: a node comes before its children, and an inactive child is skipped with
        /// its whole subtree. Since roots are active in hierarchy, every yielded object is too.
        /// </summary>
        static IEnumerable<(Transform transform, int depth)> Below(Transform transform, int depth)
        {
            yield return (transform, depth);
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf)
                    foreach (var shown in Below(child, depth + 1)) yield return shown;
        }

        /// <summary>
        /// The path is compared from its end: the last name must be the object's own, and each
        /// earlier one its next parent up. "Panel/OK" matches an OK under Panel at any depth, and
        /// fails if the parents run out first.
        /// </summary>
        static bool Matches(Transform transform, string[] names)
        {
            for (int i = names.Length - 1; i >= 0; i--, transform = transform.parent)
                if (transform == null || transform.name != names[i]) return false;
            return true;
        }

        public static bool Touch(string nameOrPath, Func<GameObject, bool> finger)
        {
            // Any stops at the first object the finger accepts, so later matches are not touched.
            // The frame is run whether or not one took it.
            bool taken = FindAll(nameOrPath).Any(finger);
            EngineHost.RunFrames(1);
            return taken;
        }

        /// <summary>
        /// One line per shown object, indented two spaces per depth, then the current music if any.
        /// </summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            foreach (var (transform, depth) in OnScreen())
                Describe(transform, depth, text);
            if (SoundManager.Instance.CurrentMusic != null) text.AppendLine("music: " + SoundManager.Instance.CurrentMusic);
            return text.ToString();
        }

        static void Describe(Transform transform, int depth, StringBuilder text)
        {
            text.Append(' ', depth * 2).Append(transform.name);
            TextLabel label = transform.GetComponent<TextLabel>();
            // Newlines are escaped so each object stays on a single line; empty text and missing
            // sprite names are left out.
            if (label != null && !string.IsNullOrEmpty(label.Text)) text.Append(" \"").Append(label.Text.Replace("\n", "\\n")).Append('"');
            tk2dBaseSprite sprite = transform.GetComponent<tk2dBaseSprite>();
            if (sprite != null && sprite.SpriteName != null) text.Append(" [").Append(sprite.SpriteName).Append(']');
            text.AppendLine();
        }

        // "NAME DX DY": a finger swept across the object by that screen vector (a flick, or a pan that drags it); without them, the usage.
        static string Swipe(string verb, string argument, Func<GameObject, Vector2, bool> finger)
        {
            // Only the last two words are the vector, so the name may hold spaces: "Big Button 10
            // -5" gives the name "Big Button" and the vector (10, -5).
            string[] words = argument.Split(' ');
            float dx, dy;
            if (words.Length < 3 || !float.TryParse(words[words.Length - 2], CultureInfo.InvariantCulture, out dx) || !float.TryParse(words[words.Length - 1], CultureInfo.InvariantCulture, out dy))
                return "usage: " + verb + " NAME DX DY\n";
            string name = string.Join(" ", words.Take(words.Length - 2));
            var vector = new Vector2(dx, dy);
            return Touch(name, target => finger(target, vector)) ? "" : "nothing takes a " + verb + " on " + name + "\n";
        }

        // Runs one typed command; gives what it prints.
        public static string Run(string line)
        {
            // Splits into at most two parts, the verb and everything after it. Commands print
            // nothing on success and a line ending in a newline otherwise.
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "": return "";
                case "screen": return Screen();
                case "tap": return Touch(argument, Finger.Tap) ? "" : "nothing takes a tap on " + argument + "\n";
                case "press": return Touch(argument, Finger.Press) ? "" : "nothing takes a press on " + argument + "\n";
                case "release": return Touch(argument, Finger.Release) ? "" : "nothing takes a release on " + argument + "\n";
                case "flick": return Swipe("flick", argument, Finger.Flick);
                case "pan": return Swipe("pan", argument, Finger.Pan);
                case "back": EngineHost.PressBackKey(); EngineHost.RunFrames(1); return "";
                case "wait":
                    if (!float.TryParse(argument, CultureInfo.InvariantCulture, out float seconds)) return "usage: wait SECONDS\n";
                    EngineHost.RunSeconds(seconds); return "";
                case "pause": EngineHost.Pause(true); EngineHost.RunFrames(1); return "";
                case "resume": EngineHost.Pause(false); EngineHost.RunFrames(1); return "";
                case "quit": Application.Quit(); return "";
                default: return "unknown command: " + words[0] + "\n";
            }
        }
    }
}
