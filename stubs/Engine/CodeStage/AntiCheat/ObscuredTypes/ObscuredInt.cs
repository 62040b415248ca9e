// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredInt: an int that converts both ways (kept plain; the obscuring guards memory scans, not needed here).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Only conversions, comparisons and formatting are here; the real ObscuredInt also has members
    /// such as RandomizeCryptoKey and GetEncrypted for its hidden value.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable<int>, IComparable, IFormattable
    {
        private int value;

        private ObscuredInt(int value)
        {
            this.value = value;
        }

        // Arithmetic and <, > go through the conversions to int.
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);

        public static implicit operator int(ObscuredInt value) => value.value;

        public static bool operator ==(ObscuredInt a, ObscuredInt b) => a.value == b.value;

        public static bool operator !=(ObscuredInt a, ObscuredInt b) => a.value != b.value;

        public static ObscuredInt operator ++(ObscuredInt input) => new ObscuredInt(input.value + 1);

        public static ObscuredInt operator --(ObscuredInt input) => new ObscuredInt(input.value - 1);

        public bool Equals(ObscuredInt other) => value == other.value;

        public override bool Equals(object obj) => obj is ObscuredInt other && Equals(other);

        public override int GetHashCode() => value.GetHashCode();

        public int CompareTo(ObscuredInt other) => value.CompareTo(other.value);

        public int CompareTo(int other) => value.CompareTo(other);

        public int CompareTo(object obj) => obj is ObscuredInt other ? CompareTo(other) : value.CompareTo(obj);

        public override string ToString() => value.ToString();

        public string ToString(string format) => value.ToString(format);

        public string ToString(IFormatProvider provider) => value.ToString(provider);

        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }
}
