/*
 * Marks fields with BalanceSkipAttribute and uses reflection to check, by member name, whether a
 * type's member carries it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;

[AttributeUsage(AttributeTargets.Field)]
public class BalanceSkipAttribute : Attribute
{

}

public static class BalanceSkipAttributeUtils
{
    public static bool IsEnumHasAttribute(Type type, string memberName)
    {
        var memInfo = type.GetMember(memberName);
        // Throws InvalidOperationException when no member has that name. When several members
        // share the name, only the first is checked.
        var current = memInfo.First();
        object[] attributes = current.GetCustomAttributes(typeof(BalanceSkipAttribute), false);
        if (attributes.Length != 0)
        {
            return true;
        }

        return false;
    }
}
