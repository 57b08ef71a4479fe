// Stand-in for Unity's engine (not Unity): time, input, logging, the application, resources,
// player preferences kept in a file, and the screen's cursor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static Time()
        {
            timeScale = 1;
        }

        /// <summary>
        /// The last frame's length, scaled by timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }

        /// <summary>
        /// Scaled seconds since the host started the loop.
        /// </summary>
        public static float time { get; internal set; }

        public static float timeScale { get; set; }
    }

    /// <summary>
    /// The host feeds the axes and buttons; a press or release is seen during the next frame only.
    /// </summary>
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> pressed = new HashSet<string>();
        private static readonly HashSet<string> released = new HashSet<string>();

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return pressed.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return released.Contains(buttonName);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void SetButton(string buttonName, bool down)
        {
            (down ? pressed : released).Add(buttonName);
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            released.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The web page that hosts the game, taking JavaScript to run; null outside a web page.
        /// </summary>
        public static Action<string> ExternalPage { get; set; }

        /// <summary>
        /// At the end of the frame the scene is unloaded and the one registered under that name is
        /// built again.
        /// </summary>
        public static void LoadLevel(string name)
        {
            Engine.LoadAtEndOfFrame(name);
        }

        public static void ExternalEval(string script)
        {
            if (ExternalPage != null)
            {
                ExternalPage(script);
            }
        }

        /// <summary>
        /// Calls a function of the page by name, the arguments written as JavaScript literals.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args)
        {
            ExternalEval(functionName + "(" + string.Join(",", args.Select(a => JsonSerializer.Serialize(a))) + ");");
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) ? asset : null;
        }

        /// <summary>
        /// Puts an asset where Load finds it, as a Resources folder would.
        /// </summary>
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
        }
    }

    /// <summary>
    /// Integers kept in a file, one "key=value" a line: the file that the PLAYERPREFS_FILE
    /// environment variable names, else PlayerPrefs.txt in the user's local application data.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;
        private static string loadedPath;

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            var saved = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedPath)));
            File.WriteAllLines(loadedPath, saved.Select(pair => pair.Key + "=" + pair.Value));
        }

        private static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn", "PlayerPrefs.txt");
            }
        }

        /// <summary>
        /// Read from the file when first needed, and again when the variable names another file.
        /// </summary>
        private static Dictionary<string, int> Values
        {
            get
            {
                var path = FilePath;
                if (values == null || loadedPath != path)
                {
                    loadedPath = path;
                    values = File.Exists(loadedPath)
                        ? File.ReadAllLines(loadedPath).Select(line => line.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }

                return values;
            }
        }
    }

    public static class Screen
    {
        static Screen()
        {
            showCursor = true;
        }

        public static bool showCursor { get; set; }

        public static bool lockCursor { get; set; }
    }

    public enum CursorMode
    {
        Auto
    }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            // Nothing is drawn here.
        }
    }

    /// <summary>
    /// A blank texture: art is missing.
    /// </summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }
}
