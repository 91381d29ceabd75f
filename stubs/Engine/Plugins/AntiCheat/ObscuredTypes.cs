// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes (ObscuredInt, ObscuredFloat, ObscuredString, ObscuredBool):
// plain value wrappers with the implicit conversions both ways, value equality and ToString; no obfuscation.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        /// <summary>
        /// Holds the plain value, whereas ACTk keeps an encrypted value with a crypto key and
        /// offers members such as GetEncrypted and RandomizeCryptoKey, which these wrappers lack.
        /// </summary>
        private int hiddenValue;

        private ObscuredInt(int value) { hiddenValue = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.hiddenValue; }

        public bool Equals(ObscuredInt other) { return hiddenValue == other.hiddenValue; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return hiddenValue.GetHashCode(); }
        public override string ToString() { return hiddenValue.ToString(); }
        public string ToString(string format) { return hiddenValue.ToString(format); }
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private float hiddenValue;

        private ObscuredFloat(float value) { hiddenValue = value; }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.hiddenValue; }

        public bool Equals(ObscuredFloat other) { return hiddenValue.Equals(other.hiddenValue); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }
        public override int GetHashCode() { return hiddenValue.GetHashCode(); }
        public override string ToString() { return hiddenValue.ToString(); }
        public string ToString(string format) { return hiddenValue.ToString(format); }
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool hiddenValue;

        private ObscuredBool(bool value) { hiddenValue = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.hiddenValue; }

        public bool Equals(ObscuredBool other) { return hiddenValue == other.hiddenValue; }
        public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
        public override int GetHashCode() { return hiddenValue.GetHashCode(); }
        public override string ToString() { return hiddenValue.ToString(); }
    }

    /// <summary>A class as in ACTk: null stays null through both conversions; == compares the values.</summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string hiddenValue;

        private ObscuredString(string value) { hiddenValue = value; }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value == null ? null : value.hiddenValue; }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return string.Equals(a.hiddenValue, b.hiddenValue);
        }
        public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }

        public bool Equals(ObscuredString other) { return !ReferenceEquals(other, null) && string.Equals(hiddenValue, other.hiddenValue); }
        public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
        public override int GetHashCode() { return hiddenValue.GetHashCode(); }
        public override string ToString() { return hiddenValue; }
    }

    /// <summary>Lets Newtonsoft.Json read and write the obscured types as their plain values.</summary>
    public sealed class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredFloat)
                || objectType == typeof(ObscuredBool) || objectType == typeof(ObscuredString);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return objectType == typeof(ObscuredString) ? null : Activator.CreateInstance(objectType);
            object v = reader.Value;
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            if (v is string str && str.Length == 0 && objectType != typeof(ObscuredString)) v = 0;
            if (objectType == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(Convert.ToDouble(v, inv));
            if (objectType == typeof(ObscuredFloat)) return (ObscuredFloat)Convert.ToSingle(v, inv);
            if (objectType == typeof(ObscuredBool))
            {
                if (v is bool b) return (ObscuredBool)b;
                if (v is string s && bool.TryParse(s, out b)) return (ObscuredBool)b;
                return (ObscuredBool)(Convert.ToDouble(v, inv) != 0);
            }
            return (ObscuredString)Convert.ToString(v, inv);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            switch (value)
            {
                case null: writer.WriteNull(); break;
                case ObscuredInt i: writer.WriteValue((int)i); break;
                case ObscuredFloat f: writer.WriteValue((float)f); break;
                case ObscuredBool b: writer.WriteValue((bool)b); break;
                case ObscuredString s: writer.WriteValue((string)s); break;
            }
        }
    }
}
