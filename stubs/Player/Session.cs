// One run of the game as the Unity player runs it: the first scene's object is made, frames are stepped, and the
// Player's commands become touches, keys, tilt and application events. The tests drive the game through this too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Hamugora.Player
{
    public sealed class Session
    {
        /// <summary>The object the first scene held: Gameplay.GameDaemon and its settings.</summary>
        const string FIRST_SCENE_OBJECT = "GameMain/GameDaemon";

        readonly Action<string> m_output;

        public Session(Action<string> i_output)
        {
            m_output = i_output;
        }

        /// <summary>Application.Quit was called or the Player quit.</summary>
        public bool Quit { get; private set; }

        public void Start()
        {
            Host.Reset();
            Host.s_output = m_output;
            // the game's scripts are there to be found, as in the Unity player
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Gameplay.GameDaemon).TypeHandle);
            // The Unity player opens the first scene from the build's scene list. Here the first
            // scene is a prefab loaded from Resources and instantiated, and a missing prefab
            // throws at once instead of starting an empty game.
            var scene = (GameObject)Resources.Load(FIRST_SCENE_OBJECT);
            if (scene == null)
            {
                throw new InvalidOperationException("No Resources/" + FIRST_SCENE_OBJECT + ".prefab");
            }
            var root = (GameObject)UnityEngine.Object.Instantiate(scene);
            // Unity's Instantiate adds a "(Clone)" suffix to the copy's name. Setting the name
            // back makes the root carry the name the scene object had, so Find and Show match and
            // print it that way.
            root.name = scene.name;
        }

        #region Commands

        /// <summary>Runs one command of the Player's table.</summary>
        public void Command(string i_line)
        {
            string[] words = i_line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "wait": Wait(Seconds(arg)); break;
                case "tap": Tap(arg); break;
                case "press": Press(arg); break;
                case "move": Move(arg); break;
                case "touch": Touch(arg); break;
                case "release": InputFrame.Release(); Step(); break;
                case "shake": Shake(Seconds(arg)); break;
                case "pinch": Pinch(Seconds(arg)); break;
                case "back": InputFrame.KeyDown(KeyCode.Escape); Step(); break;
                // The Unity player sends OnApplicationPause itself when the app loses or regains
                // focus. Here only the pause and resume commands send it: pausing steps no frame,
                // while resuming steps one.
                case "pause": Host.Broadcast("OnApplicationPause", true); break;
                case "resume": Host.Broadcast("OnApplicationPause", false); Step(); break;
                case "show": m_output(Show()); break;
                case "quit": QuitGame(); break;
                default: m_output("Unknown command: " + words[0]); break;
            }
        }

        static float Seconds(string i_arg)
        {
            return float.Parse(i_arg, CultureInfo.InvariantCulture);
        }

        /// <summary>How many frames the time given lasts, at least one.</summary>
        static int Frames(float i_seconds)
        {
            return Math.Max(1, (int)Math.Round(i_seconds / Host.FrameTime));
        }

        /// <summary>A screen point written "X Y".</summary>
        static bool TryPoint(string i_arg, out Vector2 o_point)
        {
            string[] xy = i_arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            o_point = Vector2.zero;
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                return false;
            }
            o_point = new Vector2(x, y);
            return true;
        }

        public void Wait(float i_seconds)
        {
            int frames = Frames(i_seconds);
            for (int i = 0; i < frames && !Quit; ++i)
            {
                Step();
            }
        }

        public void Tap(string i_name)
        {
            if (!PressOn(i_name))
            {
                return;
            }
            InputFrame.Release();
            Step();
        }

        public void Press(string i_name)
        {
            PressOn(i_name);
        }

        public void Move(string i_name)
        {
            // a screen point, as "touch" takes it, or an object
            if (TryPoint(i_name, out Vector2 point))
            {
                InputFrame.MoveTo(point);
                Step();
                return;
            }
            GameObject target = Find(i_name);
            if (target == null)
            {
                return;
            }
            InputFrame.MoveTo(ScreenPoint(target));
            Step();
        }

        void Touch(string i_arg)
        {
            if (!TryPoint(i_arg, out Vector2 point))
            {
                m_output("(not a screen point: " + i_arg + ")");
                return;
            }
            InputFrame.Press(point);
            Step();
        }

        /// <summary>Shakes the phone: the tilt swings hard each frame for the time given.</summary>
        public void Shake(float i_seconds)
        {
            int frames = Frames(i_seconds);
            for (int i = 0; i < frames && !Quit; ++i)
            {
                InputFrame.SetAcceleration(new Vector3(0, i % 2 == 0 ? 2.5f : -2.5f, -1));
                Step();
            }
            InputFrame.SetAcceleration(new Vector3(0, 0, -1));
        }

        /// <summary>Two fingers on the middle of the screen move apart (or together, for a negative distance) by that many pixels, then lift.</summary>
        public void Pinch(float i_pixels)
        {
            var middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
            const int FRAMES = 15;
            for (int i = 0; i <= FRAMES + 1 && !Quit; ++i)
            {
                float half = (300f + i_pixels * Math.Min(i, FRAMES) / FRAMES) / 2f;
                InputFrame.Fingers(new[] { middle - new Vector2(half, 0), middle + new Vector2(half, 0) },
                    i == 0 ? TouchPhase.Began : i > FRAMES ? TouchPhase.Ended : TouchPhase.Moved);
                Step();
            }
        }

        bool PressOn(string i_name)
        {
            GameObject target = Find(i_name);
            if (target == null)
            {
                return false;
            }
            Vector2 point = ScreenPoint(target);
            InputFrame.Press(point);
            GameObject hit = UICamera.Raycast(point);
            if (hit != null && hit != target)
            {
                m_output("(" + i_name + " is covered: the touch falls on " + PathOf(hit) + ")");
            }
            Step();
            return true;
        }

        void QuitGame()
        {
            if (Quit)
            {
                return;
            }
            // Unity sends OnApplicationQuit to the game's objects before the application closes.
            // Here it is broadcast once, since a second call returns early, and setting Quit then
            // ends the stepping loops in Wait, Shake, Pinch and RunUntilQuit, as well as Program's
            // command loop.
            Host.Broadcast("OnApplicationQuit");
            Quit = true;
        }

        /// <summary>Steps one frame; the game's own Application.Quit ends the run.</summary>
        public void Step()
        {
            Host.Step();
            if (Host.s_quitRequested)
            {
                QuitGame();
            }
        }

        /// <summary>No commands: the game runs in real time until it quits.</summary>
        public void RunUntilQuit()
        {
            while (!Quit)
            {
                Step();
                Thread.Sleep(TimeSpan.FromSeconds(Host.FrameTime));
            }
        }

        #endregion

        #region Finding objects

        /// <summary>An active object by its name or by its path from a root (the end of the path is enough).</summary>
        public GameObject Find(string i_name)
        {
            var matches = new List<GameObject>();
            foreach (var root in Host.SceneRoots())
            {
                Collect(root, i_name, matches);
            }
            if (matches.Count == 0)
            {
                m_output("(no active object " + i_name + ")");
                return null;
            }
            return matches.FirstOrDefault(Tappable) ?? matches[0];
        }

        static void Collect(GameObject i_go, string i_name, List<GameObject> o_matches)
        {
            if (!i_go.activeInHierarchy)
            {
                return;
            }
            string path = PathOf(i_go);
            if (i_go.name == i_name || path == i_name || path.EndsWith("/" + i_name, StringComparison.Ordinal))
            {
                o_matches.Add(i_go);
            }
            foreach (Transform child in i_go.transform)
            {
                Collect(child.gameObject, i_name, o_matches);
            }
        }

        static string PathOf(GameObject i_go)
        {
            var names = new List<string>();
            for (Transform t = i_go.transform; t != null; t = t.parent)
            {
                names.Insert(0, t.gameObject.name);
            }
            return string.Join("/", names);
        }

        static bool Tappable(GameObject i_go)
        {
            Collider col = i_go.GetComponent<Collider>();
            return col != null && col.enabled && UICamera.TryGetRect(col, out _);
        }

        /// <summary>Where the object shows on the screen: the middle of its touch box through the UI camera that sees it.</summary>
        Vector2 ScreenPoint(GameObject i_go)
        {
            Vector3 local = Vector3.zero;
            Collider col = i_go.GetComponent<Collider>();
            if (col != null && UICamera.TryGetRect(col, out Vector4 rect))
            {
                local = new Vector3((rect.x + rect.z) / 2, (rect.y + rect.w) / 2, 0);
            }
            Vector3 world = i_go.transform.TransformPoint(local);
            var cameras = Host.Cameras().OrderByDescending(c => c.GetComponent<UICamera>() != null).ThenByDescending(c => c.depth);
            foreach (var cam in cameras)
            {
                Vector3 screen = cam.WorldToScreenPoint(world);
                if (screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height)
                {
                    return screen;
                }
            }
            return new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        #endregion

        #region show

        /// <summary>The screen: active objects with what they show (label texts, sprite names) and what can be tapped.</summary>
        public string Show()
        {
            var text = new StringBuilder("--- screen ---\n");
            foreach (var root in Host.SceneRoots())
            {
                if (root.activeInHierarchy && Shows(root))
                {
                    Print(root, 0, text);
                }
            }
            // the text the hamsters spell on the field, and how much of it they stand on
            var font = GameSystem.CharacterFontTable.Instance;
            if (GameSystem.GameVariable.SpawnHamsterAIs.Count > 0 && font.ValidText)
            {
                text.Append("ham text: \"").Append(font.Text.Replace("\n", "\\n")).Append("\" ").Append((int)(font.CompletionRate() * 100)).Append("% formed\n");
            }
            return text.ToString().TrimEnd('\n');
        }

        static bool Shows(GameObject i_go)
        {
            Vector3 scale = i_go.transform.localScale;
            if (!i_go.activeInHierarchy || Math.Abs(scale.x) < 1e-4f || Math.Abs(scale.y) < 1e-4f || (i_go.GetComponent<UIWidget>() != null && UIPanel.ClipsOut(i_go.transform, i_go.transform.position)))
            {
                return false;
            }
            if (Describe(i_go).Length > 0)
            {
                return true;
            }
            foreach (Transform child in i_go.transform)
            {
                if (Shows(child.gameObject))
                {
                    return true;
                }
            }
            return false;
        }

        static void Print(GameObject i_go, int i_depth, StringBuilder o_text)
        {
            o_text.Append(' ', i_depth * 2).Append(i_go.name).Append(Describe(i_go)).Append('\n');
            var groups = new List<List<GameObject>>();
            foreach (Transform child in i_go.transform)
            {
                if (!Shows(child.gameObject))
                {
                    continue;
                }
                string key = GroupKey(child.gameObject.name);
                var group = groups.Find(g => GroupKey(g[0].name) == key);
                if (group == null)
                {
                    groups.Add(new List<GameObject> { child.gameObject });
                }
                else
                {
                    group.Add(child.gameObject);
                }
            }
            foreach (var group in groups)
            {
                if (group.Count < 4)
                {
                    group.ForEach(go => Print(go, i_depth + 1, o_text));
                    continue;
                }
                // many alike objects (hamsters, cards): one line for them, then what they show and how many show it
                o_text.Append(' ', (i_depth + 1) * 2).Append(GroupKey(group[0].name)).Append(" x").Append(group.Count).Append('\n');
                var lines = new List<string>();
                var counts = new Dictionary<string, int>();
                foreach (var go in group)
                {
                    var inner = new StringBuilder();
                    Print(go, i_depth + 1, inner);
                    foreach (string line in inner.ToString().Split('\n').Skip(1).Prepend(Describe(go).Length > 0 ? new string(' ', (i_depth + 2) * 2) + "(each)" + Describe(go) : string.Empty))
                    {
                        if (line.Length == 0) { continue; }
                        if (!counts.ContainsKey(line)) { counts[line] = 0; lines.Add(line); }
                        ++counts[line];
                    }
                }
                foreach (string line in lines)
                {
                    o_text.Append(line).Append(counts[line] > 1 ? "  (x" + counts[line] + ")" : string.Empty).Append('\n');
                }
            }
        }

        /// <summary>Names that differ only in their numbers belong together.</summary>
        static string GroupKey(string i_name)
        {
            return System.Text.RegularExpressions.Regex.Replace(i_name, "[0-9]+", "#");
        }

        static string Describe(GameObject i_go)
        {
            var parts = new StringBuilder();
            UILabel label = i_go.GetComponent<UILabel>();
            if (label != null && label.enabled && label.alpha > 0f && !string.IsNullOrEmpty(label.text))
            {
                parts.Append("  \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            }
            UISprite sprite = i_go.GetComponent<UISprite>();
            if (sprite != null && sprite.enabled && sprite.alpha > 0f && !string.IsNullOrEmpty(sprite.spriteName))
            {
                // a sprite tinted black shows as a silhouette; hamster skins share sprite names, their atlas tells them apart
                parts.Append("  <").Append(sprite.spriteName)
                    .Append(sprite.atlas != null && sprite.spriteName.StartsWith("ham", StringComparison.Ordinal) ? " " + sprite.atlas.name : string.Empty)
                    .Append(sprite.color == Color.black ? " black>" : ">");
            }
            UIProgressBar bar = i_go.GetComponent<UIProgressBar>();
            if (bar != null)
            {
                parts.Append("  (").Append((int)Math.Round(bar.value * 100)).Append("%)");
            }
            if (Tappable(i_go))
            {
                parts.Append("  [tap]");
            }
            return parts.ToString();
        }

        #endregion
    }
}
