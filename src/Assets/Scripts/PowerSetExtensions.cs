/*
 * Lazily yields every subset: bit i of each mask in [0, 2^n) picks element i, so mask 5 picks
 * elements 0 and 2.
 */
using System.Collections.Generic;
using System.Linq;

public static class PowerSetExtensions
{
    public static IEnumerable<IEnumerable<T>> GetPowerSet<T>(this IList<T> source)
    {
        return Enumerable.Range(0, 1 << source.Count)
            .Select(mask => source.Where((item, index) => (mask & (1 << index)) != 0));
    }
}
