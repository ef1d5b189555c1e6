/*
 * Orders row objects by the value each holds under one key, for use in sorting. Rows that are not
 * string-keyed dictionaries, lack the key or store null there all count as null, which sorts
 * before any value.
 */
using System;
using System.Collections.Generic;
namespace Pelremex.Component.Basic.Grid;

public class CustomComparer : IComparer<object>
{
    private readonly string key;

    public CustomComparer(string key)
    {
        this.key = key;
    }

    public int Compare(object x, object y)
    {
        var valueX = GetValue(x);
        var valueY = GetValue(y);

        if (valueX == null && valueY == null) return 0;
        if (valueX == null) return -1;
        if (valueY == null) return 1;

        // Values of the same type compare through IComparable; mixed types fall to the text
        // comparison below.
        if (valueX is IComparable compX && valueX.GetType() == valueY.GetType())
        {
            return compX.CompareTo(valueY);
        }

        // Mixed types compare by text, so the int 5 against the string "10" gives a positive
        // result, because '5' follows '1'.
        return string.Compare(
            valueX.ToString(),
            valueY.ToString(),
            StringComparison.Ordinal);
    }

    private object GetValue(object obj)
    {
        if (obj is Dictionary<string, object> dict)
        {
            if (dict.ContainsKey(key))
                return dict[key];
        }

        return null;
    }
}
