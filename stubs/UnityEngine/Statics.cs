// Stand-in for Unity's static services (Debug, Random, Time, PlayerPrefs, Input, Application, Resources) and attributes, answering for Machine.Current.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("warning: ", message);
        public static void LogError(object message) => Write("error: ", message);

        private static void Write(string level, object message) =>
            Console.Error.WriteLine($"[{Machine.Current?.Name}] {level}{message}");
    }

    public static class Random
    {
        public static int Range(int min, int max) => max > min ? Machine.Current.Rng.Next(min, max) : min;

        public static float Range(float min, float max) =>
            min + (max - min) * Machine.Current.Rng.Next(0x1000001) / 0x1000000;

        public static void InitState(int seed) => Machine.Current.Rng = new System.Random(seed);
    }

    public static class Time
    {
        public static float time => Machine.Time;
        public static float deltaTime => Machine.Step;
    }

    public static class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue = 0) =>
            Machine.Current.Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Machine.Current.Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Machine.Current.Prefs[key] = value;
        public static void SetString(string key, string value) => Machine.Current.Prefs[key] = value;
        public static void DeleteKey(string key) => Machine.Current.Prefs.Remove(key);
        public static void DeleteAll() => Machine.Current.Prefs.Clear();
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Machine.Current.Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Machine.Current.Down.Contains(key);
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift,
        LeftControl = 306,
        Mouse0 = 323, Mouse1
    }

    public static class Application
    {
        public static int targetFrameRate
        {
            get => Machine.Current.TargetFrameRate;
            set => Machine.Current.TargetFrameRate = value;
        }

        public static string version => Machine.Current.Version;
        public static string dataPath => Machine.Current.DataPath;

        public static void Quit() => Machine.Current.Quit = true;
    }

    public static class Resources
    {
        // Only audio clips are assets here: "Custom Songs/x" is x.mp3, x.wav or x.ogg under dataPath/Resources.
        public static T Load<T>(string path) where T : Object
        {
            foreach (var ext in new[] { ".mp3", ".wav", ".ogg" })
            {
                var file = Path.Combine(Application.dataPath, "Resources", path + ext);
                // Any type other than AudioClip gives null in this stub, unlike Unity, which loads
                // any asset of the asked type found at that path.
                if (typeof(T) == typeof(AudioClip) && File.Exists(file))
                    return new AudioClip { name = Path.GetFileName(path), length = ext == ".wav" ? WavLength(file) : 0 } as T;
            }
            return null;
        }

        private static float WavLength(string file)
        {
            var b = File.ReadAllBytes(file);
            var rate = b.Length >= 44 ? BitConverter.ToInt32(b, 28) : 0;
            for (long i = 12; rate > 0 && i + 8 <= b.Length; i += 8 + ((BitConverter.ToUInt32(b, (int)i + 4) + 1) & ~1u))
            {
                if (b[i] == 'd' && b[i + 1] == 'a' && b[i + 2] == 't' && b[i + 3] == 'a')
                    return (float)BitConverter.ToUInt32(b, (int)i + 4) / rate;
            }
            return 0;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }
}
