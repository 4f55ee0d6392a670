using System.Collections.Generic;
using System.Linq;

public static class CapriceRandomExtensions
{
    // It is important that we use a fixed seed here so the successful headless completions by Idiot & Caprice can be replicated
    // For purposes of replaying games to generate new data we need to ensure there is no randomness beyond the strategy
    public static System.Random mRng = new System.Random(0);

    /// <summary>
    /// Throws on an empty list, since Next(0, 0) returns 0 and index 0 does not exist.
    /// </summary>
    public static T RandomEntry<T>(this List<T> list)
    {
        int randomIndex = mRng.Next(0, list.Count);
        return list[randomIndex];
    }

    public static List<T> RandomUniqueList<T>(this List<T> list, int min, int max)
    {
        // Next excludes its upper bound, so the +1 makes max inclusive: min 2, max 4 gives Next(0,
        // 3) in 0..2, plus 2, so 2..4.
        int count = mRng.Next(0, max - min + 1) + min;
        return list.RandomUniqueList(count);
    }

    public static List<T> RandomUniqueList<T>(this List<T> list, int count)
    {
        // Works on a copy so removing picked items leaves the caller's list intact; the result is
        // shorter than count when the list runs out.
        List<T> initialState = list.ToList();
        List<T> returnVal = new List<T>();

        while (count > 0 && initialState.Any())
        {
            count--;
            int randomIndex = mRng.Next(0, initialState.Count);
            returnVal.Add(initialState[randomIndex]);
            initialState.RemoveAt(randomIndex);
        }
        return returnVal;
    }

    public static List<T> RandomNonUniqueList<T>(this List<T> list, int min, int max)
    {
        int count = mRng.Next(0, max - min + 1) + min;
        return list.RandomNonUniqueList(count);
    }

    public static List<T> RandomNonUniqueList<T>(this List<T> list, int count)
    {
        List<T> returnVal = new List<T>();
        for (int i = 0; i < count; i++)
        {
            returnVal.Add(list.RandomEntry());
        }
        return returnVal;
    }

    public static int RandomInclusive(int min, int max)
    {
        return mRng.Next(min, max + 1);
    }
}
