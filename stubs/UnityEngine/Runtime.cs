// Stand-in for Unity's runtime services: Debug, Time, Application, Screen, PlayerPrefs (a file under HAMUGORA_DATA),
// Input (set by the Player for each frame), yield instructions and WWW (an HTTP GET).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Exception = 4
    }

    public class Debug
    {
        public static void Log(object message) => Host.Log(message, (LogType)3);
        public static void LogWarning(object message) => Host.Log(message, (LogType)2);
        public static void LogError(object message) => Host.Log(message, LogType.Error);

        /// <summary>Pauses the editor; a player build ignores it.</summary>
        public static void Break() { }
    }

    public class Time
    {
        public static float deltaTime => Host.s_deltaTime;
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0
    }

    public class Application
    {
        internal static int s_targetFrameRate = -1;
        internal static LogCallback s_logCallback;

        /// <summary>
        /// The platform is fixed to Android in this stub, whereas Unity reports the platform the
        /// player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Always true in this stub, whereas Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>Reachable through the local network (Unity's value 2) unless the host says otherwise.</summary>
        public static NetworkReachability internetReachability => Host.s_networkReachable ? (NetworkReachability)2 : NetworkReachability.NotReachable;

        public static int targetFrameRate
        {
            get { return s_targetFrameRate; }
            set { s_targetFrameRate = value; }
        }

        /// <summary>
        /// Only sets a flag on Host here; Unity's Quit closes the player application.
        /// </summary>
        public static void Quit()
        {
            Host.s_quitRequested = true;
        }

        /// <summary>
        /// Only prints the address in this stub; Unity hands the address to the system to open, for
        /// example in a browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.Print("OpenURL " + url);
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static void RegisterLogCallback(LogCallback handler)
        {
            s_logCallback = handler;
        }

        /// <summary>Where PlayerPrefs are kept: $HAMUGORA_DATA, else a folder under the user's home.</summary>
        internal static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("HAMUGORA_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Hamugora");
                }
                return path;
            }
        }
    }

    public class AsyncOperation : YieldInstruction { }

    public sealed class Screen
    {
        internal static int s_width = 640;
        internal static int s_height = 1136;

        public static int width => s_width;
        public static int height => s_height;
        /// <summary>
        /// These four autorotate flags only store their values in this stub, whereas in Unity they
        /// decide which orientations the screen may turn to.
        /// </summary>
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public class PlayerPrefs
    {
        const string FILE_NAME = "PlayerPrefs.txt";
        static Dictionary<string, object> s_values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = Read(Path.Combine(Application.persistentDataPath, FILE_NAME));
                }
                return s_values;
            }
        }

        /// <summary>Drops what is in memory so the next access reads the file again.</summary>
        internal static void Reload()
        {
            s_values = null;
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static int GetInt(string key) => Values.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static float GetFloat(string key) => Values.TryGetValue(key, out object v) && v is float f ? f : 0f;
        public static void SetString(string key, string value) => Values[key] = value ?? string.Empty;
        public static string GetString(string key) => Values.TryGetValue(key, out object v) && v is string s ? s : string.Empty;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save()
        {
            string folder = Application.persistentDataPath;
            Directory.CreateDirectory(folder);
            var text = new StringBuilder();
            foreach (var pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(Path.Combine(folder, FILE_NAME), text.ToString());
        }

        static Dictionary<string, object> Read(string i_path)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(i_path))
            {
                return values;
            }
            foreach (string line in File.ReadAllLines(i_path))
            {
                string[] cols = line.Split('\t');
                if (cols.Length != 3)
                {
                    continue;
                }
                string key = Unescape(cols[1]);
                string value = Unescape(cols[2]);
                switch (cols[0])
                {
                    case "int": values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "float": values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
                    default: values[key] = value; break;
                }
            }
            return values;
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; ++i)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    /// <summary>Input of the current frame. On a phone the first touch also drives mouse button 0, as Unity does.</summary>
    public class Input
    {
        internal static Touch[] s_touches = new Touch[0];
        internal static bool s_mouseHeld, s_mouseDown, s_mouseUp;
        internal static Vector3 s_mousePosition;
        internal static readonly HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        internal static Vector3 s_acceleration = new Vector3(0, 0, -1);

        public static Vector3 mousePosition => s_mousePosition;
        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static Vector3 acceleration => s_acceleration;

        /// <summary>
        /// Only button 0 is ever reported in this stub, so buttons 1 and 2 always give false,
        /// unlike Unity, which tracks the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_mouseUp;

        public static bool GetKey(KeyCode key)
        {
            return key == KeyCode.Mouse0 ? s_mouseHeld : s_keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Mouse0 ? s_mouseDown : s_keysDown.Contains(key);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    /// <summary>
    /// Empty in this stub; Unity's CustomYieldInstruction has an abstract keepWaiting property that
    /// decides when a yielding coroutine resumes.
    /// </summary>
    public abstract class CustomYieldInstruction { }

    /// <summary>An HTTP GET started when made; a coroutine that yields it resumes when the answer (or the failure) is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly Task<string> m_task;

        public WWW(string url)
        {
            m_task = Fetch(url);
        }

        static async Task<string> Fetch(string i_url)
        {
            try
            {
                return await s_client.GetStringAsync(i_url).ConfigureAwait(false);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                // A failed request here only leaves text empty, unlike Unity's WWW, which also
                // reports the failure through its error property.
                return string.Empty;
            }
        }

        internal bool isDone => m_task.IsCompleted;

        internal void WaitDone() => m_task.Wait();

        public string text => m_task.IsCompleted ? m_task.Result : string.Empty;

        public void Dispose() { }
    }
}
