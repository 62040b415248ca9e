// Stand-in for the Unity player: boots the game as its scene would, runs the player loop, reads the screen under UIRoot and taps it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HotFixPlayer
{
    public sealed class GamePlayer
    {
        /// <summary>Game time the loop runs on at the start, at most, while work is pending.</summary>
        public const float IdleLimitSeconds = 10f;

        /// <summary>
        /// Game time the loop runs on after each command, at most, while work is pending: the moment a tap takes a user.
        /// What the tap started shows (a panel's opening, a dialog), but a clock on the screen does not run out within it
        /// (the middle exam's fastest answer takes 3.04 s to rise).
        /// </summary>
        public const float TapSeconds = 3f;

        public const string Usage = "commands: screen | click PATH | type PATH TEXT | drag PATH DX DY | wait SECONDS | quit  (PATH: node names under UIRoot joined with '/', the second of a name as name#2 ...; a click's PATH is the rest of the line, other PATHs have no spaces; TEXT: the rest of the line)";

        static bool s_HandlersInstalled;

        GamePlayer()
        {
        }

        /// <summary>
        /// A fresh game: the engine's static state reset, the boot object created, the loop run until idle; with
        /// entrance false the boot brings up the game's services without the hot-fix entrance (no rules screen, no
        /// first panels, no new life of its own).
        /// </summary>
        public static GamePlayer Start(string dataDir = null, bool entrance = true)
        {
            Wingjoy.Framework.Runtime.CoreMain.LaunchEntrance = entrance;
            if (dataDir != null)
                Environment.SetEnvironmentVariable("HOTFIX_DATA_DIR", dataDir);
            InstallHandlers();
            GameServer.OnlineServer.Serve(System.IO.Path.Combine(Application.persistentDataPath, "Server"));
            var player = new GamePlayer();
            player.OnLoop(() =>
            {
                GameObject.ResetScene();
                EngineLoop.Reset();
                DG.Tweening.DOTween.Clear();
                CatLib.App.That = null;
                PlayerSynchronizationContext.Instance.Reset();
                new GameObject("CoreMain").AddComponent<Wingjoy.Framework.Runtime.CoreMain>();
            }, IdleLimitSeconds);
            // As on Unity's main thread, the thread that runs the game keeps the player's context: game code called
            // from it between commands (a test's own calls) posts its continuations to the loop too.
            SynchronizationContext.SetSynchronizationContext(PlayerSynchronizationContext.Instance);
            return player;
        }

        static void InstallHandlers()
        {
            if (s_HandlersInstalled)
                return;
            s_HandlersInstalled = true;
            UniTaskScheduler.UnobservedTaskException += e => Debug.LogException(e);
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                Debug.LogException(e.Exception);
                e.SetObserved();
            };
        }

        // Runs a command's work with the player's SynchronizationContext on the thread (async void in the game then posts to the loop), then lets time run until idle, at most seconds.
        void OnLoop(Action action, float seconds = TapSeconds)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(PlayerSynchronizationContext.Instance);
            PlayerSynchronizationContext.Instance.Attach();
            try
            {
                action();
                EngineLoop.RunUntilIdle(seconds);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        // ---- The screen ----

        /// <summary>
        /// Each active node under UIRoot that shows text or takes input: "PATH [Kind] text", depth first; then those of
        /// the other canvases drawn over it (a scene root with a Canvas, as the boot's rules screen), their path from
        /// the root's name.
        /// </summary>
        public List<string> Screen()
        {
            var lines = new List<string>();
            var root = GameObject.Find("UIRoot");
            if (root != null)
            {
                var t = root.transform;
                for (int i = 0; i < t.childCount; i++)
                    Describe(t.GetChild(i), null, null, lines);
            }
            foreach (var overlay in OverlayRoots())
                Describe(overlay, null, null, lines);
            return lines;
        }

        // The scene roots other than UIRoot that are canvases, as the screen shows them.
        static List<Transform> OverlayRoots()
        {
            var roots = new List<Transform>();
            foreach (var canvas in UnityEngine.Object.FindObjectsOfType<Canvas>())
            {
                var t = canvas.transform;
                if (t.parent == null && t.name != "UIRoot" && !roots.Contains(t))
                    roots.Add(t);
            }
            return roots;
        }

        // A text inside a control is listed too, unless it is the control's label (label: that of the nearest control above).
        static void Describe(Transform node, string parentPath, string label, List<string> lines)
        {
            var go = node.gameObject;
            if (!go.activeInHierarchy)
                return;
            string path = parentPath == null ? Segment(node) : parentPath + "/" + Segment(node);
            var button = Enabled<Button>(go);
            var toggle = Enabled<Toggle>(go);
            var input = Enabled<InputField>(go);
            var tmpInput = Enabled<TMP_InputField>(go);
            if (button != null || (toggle == null && TapTaker(go) != null))
                lines.Add(Line(path, "Button", LabelOf(go)));
            else if (toggle != null)
                lines.Add(Line(path, toggle.isOn ? "Toggle on" : "Toggle off", LabelOf(go)));
            else if (input != null || tmpInput != null)
                lines.Add(Line(path, "Input", input != null ? input.text : tmpInput.text));
            else
            {
                string text = TextOf(go);
                if (!string.IsNullOrEmpty(text) && text != label)
                    lines.Add(Line(path, "Text", text));
            }
            if (button != null || TapTaker(go) != null || toggle != null)
                label = LabelOf(go);
            else if (input != null || tmpInput != null)
                label = input != null ? input.text : tmpInput.text;
            for (int i = 0; i < node.childCount; i++)
                Describe(node.GetChild(i), path, label, lines);
        }

        // A node's name in a path; later siblings of the same name are told apart as name#2, name#3 ...
        static string Segment(Transform node)
        {
            var parent = node.parent;
            int same = 0;
            for (int i = 0; parent != null && parent.GetChild(i) != node; i++)
            {
                if (parent.GetChild(i).gameObject.name == node.gameObject.name)
                    same++;
            }
            return same == 0 ? node.gameObject.name : node.gameObject.name + "#" + (same + 1);
        }

        static string Line(string path, string kind, string text)
        {
            string line = path + " [" + kind + "]";
            if (!string.IsNullOrEmpty(text))
                line += " " + text.Replace("\r\n", "\n").Replace("\n", "\\n");
            return line;
        }

        // GetComponents, not GetComponent: inside a placeholder prefab GetComponent would add the component.
        static T Enabled<T>(GameObject go) where T : Behaviour
        {
            foreach (var c in go.GetComponents<T>())
            {
                if (c.enabled)
                    return c;
            }
            return null;
        }

        // A sprite of the scene that takes taps itself (an enabled behaviour with a click handler, not a Selectable).
        static Behaviour TapTaker(GameObject go)
        {
            foreach (var c in go.GetComponents<Behaviour>())
            {
                if (c.enabled && c is IPointerClickHandler && !(c is Selectable))
                    return c;
            }
            return null;
        }

        // The text shown by the node's own Text or TMP_Text, if enabled.
        static string TextOf(GameObject go)
        {
            var tmp = Enabled<TMP_Text>(go);
            if (tmp != null)
                return tmp.GetParsedText();
            var text = Enabled<Text>(go);
            return text != null ? text.text : null;
        }

        // A control's label: the first non-empty text in its active subtree (the node itself first).
        static string LabelOf(GameObject go)
        {
            if (!go.activeInHierarchy)
                return null;
            string text = TextOf(go);
            if (!string.IsNullOrEmpty(text))
                return text;
            var t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                text = LabelOf(t.GetChild(i).gameObject);
                if (!string.IsNullOrEmpty(text))
                    return text;
            }
            return null;
        }

        // ---- The finger ----

        /// <summary>Taps the Button or Toggle (or other Selectable, or a sprite that takes taps) at path; refuses a missing, inactive or non-interactable one.</summary>
        public string Click(string path)
        {
            var node = FindNode(path);
            if (node == null)
                return "no such node: " + path;
            var selectables = node.gameObject.GetComponents<Selectable>();
            if (selectables.Length == 0 && TapTaker(node.gameObject) != null)
            {
                if (!node.gameObject.activeInHierarchy)
                    return "inactive: " + path;
                OnLoop(() => SimulatedPointer.Tap(node.gameObject));
                return "ok";
            }
            if (selectables.Length == 0)
                return "not clickable: " + path;
            string refusal = Refusal(node.gameObject, selectables, path);
            if (refusal != null)
                return refusal;
            OnLoop(() => SimulatedPointer.Tap(node.gameObject));
            return "ok";
        }

        /// <summary>Sets the input field at path to text and fires its events, as a person typing would.</summary>
        public string Type(string path, string text)
        {
            var node = FindNode(path);
            if (node == null)
                return "no such node: " + path;
            var go = node.gameObject;
            var tmpField = Enabled<TMP_InputField>(go);
            var field = Enabled<InputField>(go);
            var selectables = new List<Selectable>();
            selectables.AddRange(go.GetComponents<TMP_InputField>());
            selectables.AddRange(go.GetComponents<InputField>());
            if (selectables.Count == 0)
                return "not an input field: " + path;
            string refusal = Refusal(go, selectables.ToArray(), path);
            if (refusal != null)
                return refusal;
            if (tmpField != null && tmpField.readOnly)
                return "read only: " + path;
            OnLoop(() =>
            {
                if (tmpField != null)
                {
                    tmpField.TypeText(text);
                }
                else
                {
                    field.text = text;
                    field.onEndEdit.Invoke(field.text);
                }
            });
            return "ok";
        }

        static string Refusal(GameObject go, Selectable[] selectables, string path)
        {
            if (!go.activeInHierarchy)
                return "inactive: " + path;
            foreach (var s in selectables)
            {
                if (s.enabled && s.IsInteractable())
                    return null;
            }
            return "not interactable: " + path;
        }

        /// <summary>Drags the node at path by dx, dy screen units (a swipe), as a finger would.</summary>
        public string Drag(string path, float dx, float dy)
        {
            var node = FindNode(path);
            if (node == null)
                return "no such node: " + path;
            if (!node.gameObject.activeInHierarchy)
                return "inactive: " + path;
            bool dragged = false;
            OnLoop(() => dragged = SimulatedPointer.Drag(node.gameObject, new Vector2(dx, dy)));
            return dragged ? "ok" : "not draggable: " + path;
        }

        /// <summary>Lets seconds of game time pass, then runs on until idle.</summary>
        public void Wait(float seconds)
        {
            OnLoop(() => EngineLoop.Run(seconds));
        }

        // The node at path under UIRoot (or under an overlay canvas named by its first part), without creating anything (Transform.Find would make missing nodes inside a placeholder prefab).
        static Transform FindNode(string path)
        {
            var root = GameObject.Find("UIRoot");
            if (root == null || string.IsNullOrEmpty(path))
                return null;
            var t = root.transform;
            var parts = path.Split('/');
            var overlay = OverlayRoots().Find(o => o.name == parts[0]);
            if (overlay != null)
            {
                t = overlay;
                parts[0] = "";
            }
            foreach (var part in parts)
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                for (int i = 0; i < t.childCount; i++)
                {
                    var child = t.GetChild(i);
                    if (Segment(child) == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                t = next;
            }
            return t == root.transform ? null : t;
        }

        // ---- Commands ----

        /// <summary>Runs one command line and returns the text to print; null for quit.</summary>
        public string Execute(string line)
        {
            line = (line ?? string.Empty).TrimEnd('\r', '\n');
            string rest = line.TrimStart();
            if (rest.Length == 0)
                return string.Empty;
            string command = NextWord(ref rest);
            switch (command.ToLowerInvariant())
            {
                case "screen":
                    if (rest.Trim().Length > 0)
                        break;
                    return string.Join("\n", Screen());
                case "click":
                {
                    string path = rest.Trim();
                    if (path.Length == 0)
                        break;
                    return Click(path);
                }
                case "type":
                {
                    string path = NextWord(ref rest);
                    if (path.Length == 0)
                        break;
                    return Type(path, rest);
                }
                case "drag":
                {
                    string path = NextWord(ref rest);
                    string[] d = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (path.Length == 0 || d.Length != 2 || !float.TryParse(d[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
                        || !float.TryParse(d[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
                        break;
                    return Drag(path, dx, dy);
                }
                case "wait":
                {
                    string word = NextWord(ref rest);
                    if (rest.Trim().Length > 0 || !float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)
                        || float.IsNaN(seconds) || float.IsInfinity(seconds) || seconds < 0f)
                        break;
                    Wait(seconds);
                    return "ok";
                }
                case "quit":
                    if (rest.Trim().Length > 0)
                        break;
                    return null;
            }
            return Usage;
        }

        // Takes the first whitespace-free word off text; text keeps what follows, less the whitespace after the word.
        static string NextWord(ref string text)
        {
            text = text.TrimStart();
            int end = 0;
            while (end < text.Length && !char.IsWhiteSpace(text[end]))
                end++;
            string word = text.Substring(0, end);
            text = end < text.Length ? text.Substring(end + 1) : string.Empty;
            return word;
        }
    }
}
