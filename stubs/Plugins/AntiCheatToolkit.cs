// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): obscured prefs over PlayerPrefs and obscured in-memory values.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class ObscuredKeys
    {
        public static int New() { return System.Random.Shared.Next(1, int.MaxValue); }
    }

    public static class ObscuredPrefs
    {
        const string cryptoKey = "e806f6";

        public static void SetInt(string key, int value) { Write(key, "i", value.ToString()); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            string text = Read(key, "i");
            return text != null && int.TryParse(text, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Write(key, "s", value ?? string.Empty); }
        public static string GetString(string key, string defaultValue = "") { return Read(key, "s") ?? defaultValue; }
        public static void Save() { PlayerPrefs.Save(); }

        static void Write(string key, string type, string value)
        {
            PlayerPrefs.SetString(EncryptKey(key), Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(Seal(key, type, value)), key)));
        }

        static string Read(string key, string type)
        {
            string stored = PlayerPrefs.GetString(EncryptKey(key), "");
            if (string.IsNullOrEmpty(stored)) return null;
            try
            {
                string plain = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(stored), key));
                int split = plain.LastIndexOf('\u0001');
                if (split < 0) return null;
                string value = plain.Substring(0, split);
                return Seal(key, type, value) == plain ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static string Seal(string key, string type, string value)
        {
            uint hash = 2166136261;
            foreach (char c in type + key + "\u0001" + value) hash = (hash ^ c) * 16777619;
            return value + "\u0001" + hash.ToString("x8");
        }

        static string EncryptKey(string key) { return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(key), "")); }

        static byte[] Xor(byte[] data, string salt)
        {
            byte[] pad = Encoding.UTF8.GetBytes(cryptoKey + salt);
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) result[i] = (byte)(data[i] ^ pad[i % pad.Length]);
            return result;
        }
    }

    public struct ObscuredInt
    {
        int cryptoKey, hiddenValue;

        ObscuredInt(int value) { cryptoKey = ObscuredKeys.New(); hiddenValue = value ^ cryptoKey; }

        public int GetDecrypted() { return hiddenValue ^ cryptoKey; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.GetDecrypted(); }
        public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.GetDecrypted() + 1); }
        public static ObscuredInt operator --(ObscuredInt value) { return new ObscuredInt(value.GetDecrypted() - 1); }
        public override string ToString() { return GetDecrypted().ToString(); }
    }

    public struct ObscuredFloat
    {
        int cryptoKey, hiddenBits;

        ObscuredFloat(float value) { cryptoKey = ObscuredKeys.New(); hiddenBits = BitConverter.SingleToInt32Bits(value) ^ cryptoKey; }

        public float GetDecrypted() { return BitConverter.Int32BitsToSingle(hiddenBits ^ cryptoKey); }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.GetDecrypted(); }
        public override string ToString() { return GetDecrypted().ToString(); }
    }

    public struct ObscuredBool
    {
        int cryptoKey, hiddenValue;

        ObscuredBool(bool value) { cryptoKey = ObscuredKeys.New(); hiddenValue = (value ? 1 : 0) ^ cryptoKey; }

        public bool GetDecrypted() { return (hiddenValue ^ cryptoKey) != 0; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.GetDecrypted(); }
        public override string ToString() { return GetDecrypted().ToString(); }
    }
}
