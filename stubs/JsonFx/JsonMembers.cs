// Stand-in for the JsonFx.Json library: which members of a class JsonReader fills and JsonWriter writes.
// As in JsonFx, these are the public instance fields and the public instance properties that have both a
// getter and a setter (the setter may be private).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JsonFx.Json
{
    internal static class JsonMembers
    {
        internal static List<MemberInfo> Of(Type type)
        {
            var members = new List<MemberInfo>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsInitOnly)
                {
                    members.Add(field);
                }
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    members.Add(property);
                }
            }
            return members;
        }

        internal static Type TypeOf(MemberInfo member)
        {
            return member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        internal static object Get(MemberInfo member, object target)
        {
            return member is FieldInfo field ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target);
        }

        internal static void Set(MemberInfo member, object target, object value)
        {
            if (member is FieldInfo field)
            {
                field.SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(target, value);
            }
        }
    }
}
