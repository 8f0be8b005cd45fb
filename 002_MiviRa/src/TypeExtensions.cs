/*
 * Reflection helpers that find a type's IEnumerable<T> element type, sort out simple value-like
 * types, and locate the file and folder of a type's assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;

public static class TypeExtensions
{
    public static Type GetEnumerableElementType(this Type self)
    {
        if (self.IsGenericType && self.GetGenericTypeDefinition() == typeof(IEnumerable<>))
        {
            return self.GetGenericArguments()[0];
        }

        // GetInterfaces returns interfaces in no fixed order, so a type that implements
        // IEnumerable<T> for several T may yield any one of them. string yields char.
        foreach (Type type in self.GetInterfaces())
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return type.GetGenericArguments()[0];
            }
        }

        return null;
    }

    public static bool IsSimpleType(this Type self)
    {
        if (self.IsArray)
        {
            return IsSimpleType(self.GetElementType());
        }

        // IsPrimitive is false for decimal, so decimal, Guid and Nullable<T> are not simple.
        // Arrays recurse, so int[][] is simple.
        if (self.IsPrimitive || self.IsEnum || self.Equals(typeof(string)) || self.Equals(typeof(System.DateTime)))
        {
            return true;
        }

        return self.Equals(typeof(System.TimeSpan));
    }

    public static string GetAssemblyFilePath(this Type self)
    {
        string path = self.Assembly.Location;
        if (path.StartsWith(StringTable.egc(39441)))
        {
            // Substring(8) assumes the prefix tested above is exactly 8 characters long.
            path = path.Substring(8);
        }

        return path;
    }

    public static string GetAssemblyDirectory(this Type self) => Path.GetDirectoryName(GetAssemblyFilePath(self));
}
