// Stand-in for Unity's player loop and services (Application, Screen, Time, Input, Debug, Random,
// JsonUtility, Handheld). Host is not Unity's: it holds the few entry points with which a host program
// (example/, tests) plays the engine's part: run a frame, press a key, set the screen and the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Host
    {
        public static int frameCount { get; private set; }

        /// <summary>One frame: Start where due, then Update, the coroutines and LateUpdate.</summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            GameObject.ForEachScript(b => b.StartIfNeeded());
            GameObject.Broadcast("Update");
            GameObject.ForEachScript(b => b.StepCoroutines());
            GameObject.Broadcast("LateUpdate");
            Input.s_Down.Clear();
        }

        /// <summary>The key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.s_Down.Add(key); }

        public static void SetScreen(int width, int height)
        {
            Screen.currentResolution = new Resolution { width = width, height = height };
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            Application.s_DataPath = path;
        }

        /// <summary>Whether Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        internal static string s_DataPath;

        public static int targetFrameRate = -1;
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>The host's folder, else a per-user one.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_DataPath == null)
                    Host.SetPersistentDataPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MineGlobe"));
                return s_DataPath;
            }
        }

        /// <summary>Sends OnApplicationQuit to the scene once; the host then ends the program.</summary>
        public static void Quit()
        {
            if (Host.QuitRequested)
                return;
            Host.QuitRequested = true;
            GameObject.Broadcast("OnApplicationQuit");
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static Resolution currentResolution = new Resolution { width = 1080, height = 1920 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random();

        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        /// <summary>min inclusive, max exclusive; min when max is not above it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }

    /// <summary>The phone's vibration motor: a device, so it only prints.</summary>
    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("device: vibrate"); }
    }
}
