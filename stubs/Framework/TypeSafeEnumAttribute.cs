// Stand-in for the studio framework's TypeSafeEnumAttribute: marks a string field whose value must be a name of the given TypeSafeEnum class (an editor hint; nothing reads it at run time).
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class TypeSafeEnumAttribute : Attribute
{
    public TypeSafeEnumAttribute(Type enumType)
    {
        EnumType = enumType;
    }

    public Type EnumType { get; private set; }
}
