/*
 * Thin wrappers over Unity's Debug logging, an integer clamp, and a splitter that turns text into
 * trimmed, non-empty lines.
 */
using System.Collections.Generic;

public static class Utilities
{
    public static void Log(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogUnityError(string message)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static int Clamp(int value, int min, int max)
    {
        // The lower bound is tested first, so if min exceeds max, Clamp(5, 10, 3) gives 10.
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }

    public static List<string> SplitTextIntoLines_NoBlanks(string text)
    {
        var lines = new List<string>();
        foreach (var line in text.Split('\n'))
        {
            // Trim also strips a trailing carriage return, so CRLF text splits cleanly, and
            // whitespace-only lines are dropped.
            var trimmed = line.Trim();
            if (trimmed.Length > 0)
            {
                lines.Add(trimmed);
            }
        }
        return lines;
    }
}
