using System.Collections.Generic;
using System.Linq;

public static class WeightAlgorithms
{
    // Every choice of options (by index, so repeated ids count separately) whose size lies in [min, max]
    public static IEnumerable<List<int>> UnweightedCombinations(int min, int max, List<int> optionIds)
    {
        var chosen = new List<int>();
        return Subsets(0, optionIds.Count, chosen, () => chosen.Count < max, () => chosen.Count >= min)
            .Select(indices => indices.Select(i => optionIds[i]).ToList());
    }

    // Every choice of options whose weights sum to within [minimumSum, maximumSum] and which has no option it could
    // drop and still reach minimumSum
    public static IEnumerable<List<int>> MinimalCombinations(int minimumSum, int maximumSum, List<int> optionIds, List<int> weights)
    {
        var chosen = new List<int>();
        var sum = 0;
        // Example: with weights 2 and 3, min 4 and max 5, {2,3} sums to 5 and is yielded. Dropping
        // either gives 3 or 2, both below 4.
        return Subsets(0, optionIds.Count, chosen,
                () => sum < minimumSum,
                () => sum >= minimumSum && sum <= maximumSum && chosen.All(i => sum - weights[i] < minimumSum),
                i => sum += weights[i],
                i => sum -= weights[i])
            .Select(indices => indices.Select(i => optionIds[i]).ToList());
    }

    /// <summary>
    /// Walks subsets of indices 0..count-1 in increasing order, so each subset appears once.
    /// isResult is checked before canGrow, so a subset can be yielded and still extended.
    /// </summary>
    private static IEnumerable<List<int>> Subsets(int start, int count, List<int> chosen, System.Func<bool> canGrow,
        System.Func<bool> isResult, System.Action<int> onAdd = null, System.Action<int> onRemove = null)
    {
        if (isResult())
        {
            // chosen is shared and mutated during the walk, so each result must be a copy.
            yield return chosen.ToList();
        }

        if (!canGrow())
        {
            yield break;
        }

        for (var i = start; i < count; i++)
        {
            chosen.Add(i);
            onAdd?.Invoke(i);
            foreach (var subset in Subsets(i + 1, count, chosen, canGrow, isResult, onAdd, onRemove))
            {
                yield return subset;
            }
            // Undo in reverse of the add so the callbacks see the same chosen set they saw on add.
            onRemove?.Invoke(i);
            chosen.RemoveAt(chosen.Count - 1);
        }
    }
}
