using System;
using System.Reflection;

namespace zaldarel.Serialization
{
    /// <summary>
    /// IMember over a FieldInfo or PropertyInfo. Set on a boxed struct changes the box itself.
    /// </summary>
    public class Member : IMember
    {
        private readonly FieldInfo Field;
        private readonly PropertyInfo Property;

        public string Name { get; }
        public Type Type => Field?.FieldType ?? Property.PropertyType;

        /// <summary>
        /// key defaults to the name the member is declared with.
        /// </summary>
        public Member(MemberInfo member, string key = null)
        {
            Field = member as FieldInfo;
            Property = member as PropertyInfo;
            Name = key ?? member.DeclaringName();
        }

        public object Get(object o) => Field != null ? Field.GetValue(o) : Property.GetValue(o);

        public void Set(object o, object value)
        {
            if (Field != null) Field.SetValue(o, value);
            else Property.SetValue(o, value);
        }
    }
}
