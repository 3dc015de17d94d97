// Stand-in for Unity's engine: value types, math, time, input, logging, application, preferences, attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")";
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString()
        {
            return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")";
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0, 0, 0, 1); }
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1, 1, 1); }
        }

        public static Color gray
        {
            get { return new Color(0.5f, 0.5f, 0.5f); }
        }

        public static Color black
        {
            get { return new Color(0, 0, 0); }
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int Min(int a, int b)
        {
            return Math.Min(a, b);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }
    }

    public static class Random
    {
        static int s;
        /// <summary>
        /// The generator is a System.Random started from a fixed seed of 0, so runs repeat the same
        /// numbers, unlike Unity, which seeds itself randomly at startup.
        /// </summary>
        static System.Random r = new System.Random(0);

        public static int seed
        {
            get { return s; }
            set
            {
                s = value;
                r = new System.Random(value);
            }
        }

        public static float value
        {
            get { return (float)r.NextDouble(); }
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : r.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)r.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)UnityHost.now; }
        }

        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        B = 98,
        I = 105
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return UnityHost.down.Contains(key);
        }

        /// <summary>
        /// Checks the same set as GetKeyDown, so it is true in the frame a key is pressed, whereas
        /// Unity's GetKeyUp is true in the frame the key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key)
        {
            return UnityHost.down.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Write("ERROR: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("ERROR: " + exception);
        }

        static void Write(string line)
        {
            Console.WriteLine(line);
            UnityHost.log.Add(line);
        }
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>
        /// This stub always reports Android, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static void LoadLevel(string name)
        {
            UnityHost.level = name;
        }

        /// <summary>
        /// This stub only logs the address, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this in-memory dictionary and are lost with the process, while Unity
        /// saves PlayerPrefs to disk.
        /// </summary>
        internal static Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return prefs.ContainsKey(key);
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            prefs.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            prefs[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This stub uses a fixed string, unlike Unity, which reports an identifier for the actual
        /// device.
        /// </summary>
        public static string deviceUniqueIdentifier = "a1b2c3d4e5f60718";
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
