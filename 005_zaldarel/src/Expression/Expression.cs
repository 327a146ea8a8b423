using System;
using System.Linq;
using System.Reflection;
using LExpression = System.Linq.Expressions.Expression;

namespace zaldarel.Expression
{
    public static class Expression
    {
        /// <summary>
        /// Compiles a delegate that reads an instance property, calls a static method or runs a
        /// constructor. types gives, in order, the type each delegate parameter is cast to (for the
        /// property the first is the instance) and last the type of the result, which is then
        /// cast to the delegate's return type. For example MakeDelagate&lt;Func&lt;object,
        /// int&gt;&gt;(countProperty, typeof(List&lt;int&gt;), typeof(int)).
        /// </summary>
        public static TDelegate MakeDelagate<TDelegate>(MemberInfo member, params Type[] types) where TDelegate : Delegate
        {
            var invoke = typeof(TDelegate).GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(i => LExpression.Parameter(i.ParameterType)).ToArray();
            var args = parameters.Select((p, i) => As(p, types[i])).ToArray();
            LExpression body;
            switch (member)
            {
                case ConstructorInfo constructor:
                    body = LExpression.New(constructor, Arguments(constructor, args));
                    break;
                case MethodInfo method when method.IsStatic:
                    body = LExpression.Call(method, Arguments(method, args));
                    break;
                case PropertyInfo property:
                    body = LExpression.Property(As(args[0], property.DeclaringType), property);
                    break;
                default:
                    throw new ArgumentException("zaldarel Expression MakeDelagate: Unsupported Member " + member);
            }
            body = As(As(body, types[types.Length - 1]), invoke.ReturnType);
            return LExpression.Lambda<TDelegate>(body, parameters).Compile();
        }

        private static LExpression[] Arguments(MethodBase method, LExpression[] args)
            => method.GetParameters().Select((p, i) => As(args[i], p.ParameterType)).ToArray();

        private static LExpression As(LExpression e, Type type) => e.Type == type ? e : LExpression.Convert(e, type);
    }
}
