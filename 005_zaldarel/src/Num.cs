using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace zaldarel.Num
{
    /// <summary>
    /// Arithmetic on any T, chosen at run time: the operators T declares (Geometry.Vector), else the
    /// language's own on a primitive number. The delegates can be replaced, as AOTAdapter does where
    /// code is compiled ahead of time.
    /// </summary>
    public static class Num<T>
    {
        public static T Zero { get; } = default;
        /// <summary>T's static One when it has one (Geometry.Vector), else the number 1.</summary>
        public static T One { get; } = typeof(T).GetProperty("One", BindingFlags.Public | BindingFlags.Static) is PropertyInfo one ? (T)one.GetValue(null) : (T)(dynamic)1;
        public static Func<T, T, T> Plus = Operator<T>("op_Addition", (a, b) => a + b);
        public static Func<T, T, T> Minus = Operator<T>("op_Subtraction", (a, b) => a - b);
        public static Func<T, T, T> Multiply = Operator<T>("op_Multiply", (a, b) => a * b);
        public static Func<T, T, T> Divide = Operator<T>("op_Division", (a, b) => a / b);
        /// <summary>T scaled by a real number.</summary>
        public static Func<T, double, T> Rate = Operator<double>("op_Multiply", (a, b) => a * b);
        public static Func<T, T> Negative = a => Minus(Zero, a);
        public static Func<T, T> Abs = a => Comparer<T>.Default.Compare(a, Zero) < 0 ? Negative(a) : a;

        static Func<T, TB, T> Operator<TB>(string name, Func<dynamic, dynamic, dynamic> primitive)
        {
            // Geometry.Vector takes its operands by `in`, which dynamic binding does not see.
            var op = typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == name
                && m.GetParameters().Select(p => p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).SequenceEqual(new[] { typeof(T), typeof(TB) }));
            if (op == null) return (a, b) => (T)primitive(a, b);
            return (a, b) => (T)op.Invoke(null, new object[] { a, b });
        }
    }
}
