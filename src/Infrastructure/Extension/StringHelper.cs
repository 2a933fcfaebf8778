/*
 * String and enum extensions: an extension form of the emptiness test, left padding by indent
 * level, and lookup of an enum value's Description attribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public static class StringHelper
    {
        public static bool IsNullOrEmpty(this String str)
        {
            return String.IsNullOrEmpty(str);
        }

        public static string AddSpace(this String str, int space = 0)
        {
            // Adds space * 5 + 1 spaces: level 0 adds 1, level 2 adds 11, and a negative level
            // adds none.
            space = space * 5;
            for (int i = 0; i <= space; i++)
            {
                str = " " + str;
            }
            return str;
        }

        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr =
                           Attribute.GetCustomAttribute(field,
                             typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            // Null when the value is not a named member, such as a combined flags value, or when
            // the member has no Description attribute.
            return null;
        }
    }
}
