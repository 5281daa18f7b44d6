// Stand-in for the Unity engine (UnityEngine): Debug, Application (the device's answers) and PlayerPrefs kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Engine.Print(message); }
        /// <summary>
        /// Warnings and errors go through the same Engine.Print call as Log. Unity records each
        /// with its own log type.
        /// </summary>
        public static void LogWarning(object message) { Engine.Print(message); }
        public static void LogError(object message) { Engine.Print(message); }
    }

    public enum UserAuthorization { WebCam = 1 }

    public static class Application
    {
        static string s_DataPath;
        internal static bool s_CameraGranted;
        static double s_CameraAnswerTime;

        public static bool grantCameraOnRequest = true;
        public static float cameraAnswerDelay = 0f;   // seconds the player takes to answer the camera dialog
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("ARCADE_PLANE_DATA");
                    s_DataPath = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "arcade-plane");
                }
                return s_DataPath;
            }
            // In Unity this path is read-only. This stub lets it be set, and setting it drops the
            // cached PlayerPrefs so they are read from the new folder.
            set
            {
                s_DataPath = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>
        /// Only prints the address. Unity opens it in the browser or in the app registered for it.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("OpenURL: " + url); }

        // The device remembers (beside the app's data) that the app asked for the camera; from then on the camera is
        // allowed unless the player denies it (grantCameraOnRequest false: refused when asked, or switched off in Settings).
        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            if (mode != UserAuthorization.WebCam || !grantCameraOnRequest) return false;
            if (s_CameraGranted) return Time.s_Time >= s_CameraAnswerTime;
            return File.Exists(CameraAskedFile);
        }

        static string CameraAskedFile { get { return Path.Combine(persistentDataPath, "device-camera-asked"); } }

        // The player answers the device's dialog after cameraAnswerDelay seconds: the camera is granted if grantCameraOnRequest says so.
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            if (mode == UserAuthorization.WebCam && grantCameraOnRequest && !s_CameraGranted && !HasUserAuthorization(mode))
            {
                s_CameraGranted = true;
                s_CameraAnswerTime = Time.s_Time + cameraAnswerDelay;
            }
            if (mode == UserAuthorization.WebCam)
            {
                Directory.CreateDirectory(persistentDataPath);
                File.WriteAllText(CameraAskedFile, "");
            }
            // The operation is finished at once. In Unity it finishes when the player answers;
            // here the delay shows only in HasUserAuthorization.
            AsyncOperation op = new AsyncOperation();
            op.m_Progress = 1f;
            op.m_Done = true;
            return op;
        }
    }

    // Kept in <persistentDataPath>/prefs.txt, one "type<TAB>key<TAB>value" a line, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) Load();
                return s_Values;
            }
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, text.ToString());
        }

        // Forgets the in-memory copy; the file is read again on next use (as at a restart).
        public static void Reload() { s_Values = null; }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity keeps PlayerPrefs changes in memory until Save or quit. Here every Set and
            // DeleteAll rewrites the file at once.
            Save();
        }

        static void Load()
        {
            s_Values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                int i;
                float f;
                if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) s_Values[key] = i;
                else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) s_Values[key] = f;
                else if (parts[0] == "s") s_Values[key] = value;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder result = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    c = n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n;
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
