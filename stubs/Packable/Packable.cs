// Stand-in for the Packable value library, which no registry serves: only the members Ottoscript.IronPython calls.
using System;
using System.Collections.Generic;

namespace Packable
{
    public enum PType
    {
        Null, Boolean, Int32, Int64, Float64, String, Array, Object, Function
    }

    public static class PConverter
    {
        public static bool isInteger(PType type)
        {
            return type == PType.Int32 || type == PType.Int64;
        }

        public static bool isReal(PType type)
        {
            return type == PType.Float64;
        }
    }

    public class PArray : List<PValue>
    {
    }

    public class PObject : Dictionary<string, PValue>
    {
    }

    public class PValue
    {
        private readonly object Value;

        public PType Type { get; }

        public PValue() : this(PType.Null, null) { }

        public PValue(Func<PArray, PValue> function) : this(PType.Function, function) { }

        private PValue(PType type, object value)
        {
            Type = type;
            Value = value;
        }

        public static implicit operator PValue(bool val) => new PValue(PType.Boolean, val);
        public static implicit operator PValue(string val) => new PValue(PType.String, val);
        public static implicit operator PValue(int val) => new PValue(PType.Int32, val);
        public static implicit operator PValue(long val) => new PValue(PType.Int64, val);
        public static implicit operator PValue(double val) => new PValue(PType.Float64, val);
        public static implicit operator PValue(PArray val) => new PValue(PType.Array, val);
        public static implicit operator PValue(PObject val) => new PValue(PType.Object, val);

        public bool ToBoolean() => (bool)Value;
        public override string ToString() => Convert.ToString(Value);
        public long ToInt64() => Convert.ToInt64(Value);
        public double ToFloat64() => Convert.ToDouble(Value);
        public PArray ToArray() => (PArray)Value;
        public PObject ToObject() => (PObject)Value;
        public Func<PArray, PValue> ToFunction() => (Func<PArray, PValue>)Value;
    }
}
