// Stand-in for the anti-cheat toolkit's CodeStage.AntiCheat.ObscuredTypes: values kept XOR-ed with a
// per-process key in memory, and ObscuredPrefs stored through PlayerPrefs with the same key.
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
    internal static class ObscuredKey {
        public static readonly int Int = new System.Random().Next(1, int.MaxValue);
    }

    /// <summary>
    /// Only the XOR-ed value is kept, with no decoy copy. So nothing here notices a memory edit, as
    /// the toolkit's obscured types do while its cheating detector runs.
    /// </summary>
    public struct ObscuredInt : IEquatable<ObscuredInt> {
        private int hidden;
        private ObscuredInt(int value) { hidden = value ^ ObscuredKey.Int; }
        private int Value { get { return hidden == 0 ? 0 : hidden ^ ObscuredKey.Int; } }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt value) { return value.Value + 1; }
        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    public struct ObscuredFloat : IEquatable<ObscuredFloat> {
        private int hidden;
        private ObscuredFloat(float value) { hidden = BitConverter.SingleToInt32Bits(value) ^ ObscuredKey.Int; }
        private float Value { get { return hidden == 0 ? 0f : BitConverter.Int32BitsToSingle(hidden ^ ObscuredKey.Int); } }
        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.Value; }
        public bool Equals(ObscuredFloat other) { return Value.Equals(other.Value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        /// <summary>
        /// Uses the invariant culture, so 1.5 prints as "1.5" in every locale. A plain float's
        /// ToString() follows the current culture and gives "1,5" under a comma-decimal locale.
        /// </summary>
        public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    public struct ObscuredBool : IEquatable<ObscuredBool> {
        private int hidden;
        private ObscuredBool(bool value) { hidden = (value ? 1 : 2) ^ ObscuredKey.Int; }
        private bool Value { get { return hidden != 0 && (hidden ^ ObscuredKey.Int) == 1; } }
        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.Value; }
        public bool Equals(ObscuredBool other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    public sealed class ObscuredString : IEquatable<ObscuredString> {
        private readonly char[] hidden;
        private ObscuredString(string value) {
            hidden = value.ToCharArray();
            for (int i = 0; i < hidden.Length; i++) hidden[i] = (char)(hidden[i] ^ ObscuredKey.Int);
        }
        private string Value {
            get {
                var chars = (char[])hidden.Clone();
                for (int i = 0; i < chars.Length; i++) chars[i] = (char)(chars[i] ^ ObscuredKey.Int);
                return new string(chars);
            }
        }
        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return ReferenceEquals(value, null) ? null : value.Value; }
        public static bool operator ==(ObscuredString a, ObscuredString b) { return (string)a == (string)b; }
        public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }
        public bool Equals(ObscuredString other) { return this == other; }
        public override bool Equals(object obj) { return obj is ObscuredString o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value; }
    }

    public static class ObscuredPrefs {
        private static string Hide(string value) {
            var bytes = System.Text.Encoding.UTF8.GetBytes(value);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= 0x5A;
            return Convert.ToBase64String(bytes);
        }
        private static string Show(string value) {
            var bytes = Convert.FromBase64String(value);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= 0x5A;
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(Hide(key), Hide(value ?? string.Empty)); }
        public static string GetString(string key, string defaultValue = "") {
            var hiddenKey = Hide(key);
            return PlayerPrefs.HasKey(hiddenKey) ? Show(PlayerPrefs.GetString(hiddenKey)) : defaultValue;
        }
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(Hide(key)); }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static int GetInt(string key, int defaultValue = 0) { return int.Parse(GetString(key, defaultValue.ToString())); }
        public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }
        public static bool GetBool(string key, bool defaultValue = false) { return GetInt(key, defaultValue ? 1 : 0) == 1; }
    }
}
