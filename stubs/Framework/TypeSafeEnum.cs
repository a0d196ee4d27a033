// Stand-in for the studio framework's TypeSafeEnum: class-based enums whose values are the public static readonly fields of a subclass, named after those fields and convertible to and from strings.
using System;
using System.Collections.Generic;
using System.Reflection;

public class TypeSafeEnum
{
    private static Dictionary<string, List<TypeSafeEnum>> s_ByName;

    private string m_Name;

    // The value's name: the name of the static field of its class that holds it.
    private string Name
    {
        get
        {
            if (m_Name == null)
            {
                m_Name = FindFieldName(GetType(), this) ?? string.Empty;
            }
            return m_Name;
        }
    }

    public override string ToString()
    {
        return Name;
    }

    public static implicit operator string(TypeSafeEnum value)
    {
        return ReferenceEquals(value, null) ? null : value.Name;
    }

    // The value with this name, for a subclass's `implicit operator X(string)` (which then casts with `as`).
    // When several subclasses declare the same name, the first value found is returned.
    public static TypeSafeEnum ImplicitOperator(string value)
    {
        if (value == null)
        {
            return null;
        }
        List<TypeSafeEnum> values;
        if (!Registry.TryGetValue(value, out values))
        {
            // Assemblies loaded since the last scan may declare it.
            s_ByName = null;
            Registry.TryGetValue(value, out values);
        }
        return values != null && values.Count > 0 ? values[0] : null;
    }

    private static string FindFieldName(Type type, TypeSafeEnum value)
    {
        for (Type t = type; t != null && t != typeof(TypeSafeEnum); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                if (typeof(TypeSafeEnum).IsAssignableFrom(field.FieldType) && ReferenceEquals(field.GetValue(null), value))
                {
                    return field.Name;
                }
            }
        }
        return null;
    }

    private static Dictionary<string, List<TypeSafeEnum>> Registry
    {
        get
        {
            if (s_ByName == null)
            {
                Dictionary<string, List<TypeSafeEnum>> byName = new Dictionary<string, List<TypeSafeEnum>>();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type type in types)
                    {
                        if (type == null || !type.IsSubclassOf(typeof(TypeSafeEnum)))
                        {
                            continue;
                        }
                        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                        {
                            TypeSafeEnum value = field.GetValue(null) as TypeSafeEnum;
                            if (value == null)
                            {
                                continue;
                            }
                            List<TypeSafeEnum> values;
                            if (!byName.TryGetValue(field.Name, out values))
                            {
                                values = new List<TypeSafeEnum>();
                                byName.Add(field.Name, values);
                            }
                            values.Add(value);
                        }
                    }
                }
                s_ByName = byName;
            }
            return s_ByName;
        }
    }
}
