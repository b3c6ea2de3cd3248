// Stand-in for Boo's runtime library: its Hash, the DuckTyped attribute and the runtime services
// that compiled UnityScript calls for conversions, truth, equality and calling delegates.
using System;
using System.Collections;

namespace Boo.Lang {
    public class Hash : Hashtable {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DuckTypedAttribute : Attribute {
    }
}

namespace Boo.Lang.Runtime {
    public static class RuntimeServices {
        public static object Coerce(object value, Type toType) =>
            value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);

        public static float UnboxSingle(object value) => Convert.ToSingle(value);

        public static bool ToBool(object value) => value is bool b ? b : value != null;

        // Numbers compare by value whatever their types; anything else by Equals.
        public static bool EqualityOperator(object lhs, object rhs) =>
            IsNumber(lhs) && IsNumber(rhs) ? Convert.ToDouble(lhs) == Convert.ToDouble(rhs) : Equals(lhs, rhs);

        static bool IsNumber(object value) => Type.GetTypeCode(value?.GetType()) is >= TypeCode.SByte and <= TypeCode.Decimal;

        public static object InvokeCallable(object callable, object[] args) => ((Delegate)callable).DynamicInvoke(args);
    }
}
