// Stands in for Anti-Cheat Toolkit (namespaces CodeStage.AntiCheat and CodeStage.AntiCheat.ObscuredTypes):
// ObscuredPrefs and the Obscured value types the game's scripts use. Nothing is encrypted: ObscuredPrefs keep
// their values plainly in UnityEngine.PlayerPrefs under the same keys (a bool as the int 1 or 0, a long as its
// decimal string), and ObscuredInt/Float/Bool/Long hold plain values that convert to and from their own type.
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
    public static class ObscuredPrefs {
        /// <summary>Raised when saved data was found tampered with; values are kept plainly here, so never.</summary>
        public static event Action OnAlterationDetected { add { } remove { } }

        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(key, defaultValue); }

        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static float GetFloat(string key, float defaultValue = 0f) { return PlayerPrefs.GetFloat(key, defaultValue); }

        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(key, defaultValue); }

        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        public static bool GetBool(string key, bool defaultValue = false) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

        public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static long GetLong(string key, long defaultValue = 0) {
            if (!PlayerPrefs.HasKey(key)) return defaultValue;
            long value;
            return long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
        public static void Save() { PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Each of these structs stores its number as a plain field. The toolkit's versions keep it
    /// encrypted with a per-instance key and can report in-memory changes to its cheating detector;
    /// nothing here does either.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt> {
        int value;
        ObscuredInt(int value) { this.value = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }
        /// <summary>The same bits read as unsigned (PlayerData tests bit 31 of the pet flags this way).</summary>
        public static explicit operator uint(ObscuredInt value) { return unchecked((uint)value.value); }

        public bool Equals(ObscuredInt other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat> {
        float value;
        ObscuredFloat(float value) { this.value = value; }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.value; }

        public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool> {
        bool value;
        ObscuredBool(bool value) { this.value = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.value; }

        public bool Equals(ObscuredBool other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong> {
        long value;
        ObscuredLong(long value) { this.value = value; }

        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong value) { return value.value; }

        public bool Equals(ObscuredLong other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredLong && Equals((ObscuredLong)obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }
}
