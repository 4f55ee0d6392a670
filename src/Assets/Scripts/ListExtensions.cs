/*
 * LINQ-style helpers over sequences and lists; AllTrue, AllFalse and None return true for an empty
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ListExtensions
{
    public static bool AllTrue(this IEnumerable<bool> values)
    {
        return values.All(v => v);
    }

    public static bool AllFalse(this IEnumerable<bool> values)
    {
        return values.All(v => !v);
    }

    public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        return !source.Any(predicate);
    }

    public static void SetElements<T>(this List<T> list, IEnumerable<T> elements)
    {
        // Copied before Clear, so passing the list itself, or a lazy query over it, still yields
        // its old contents.
        var newElements = elements.ToList();
        list.Clear();
        list.AddRange(newElements);
    }
}
