/*
 * Keeps, for each title string, a list of float probabilities, and lets callers check, read,
 * replace, append to, remove and print those lists. Probabilities and Get both return the stored
 * list itself rather than a copy, so a caller that changes it changes this object. Keys and
 * GetTitles build a new list of the titles on each call.
 */
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;


namespace Netrunner.Ai
{
    public class Entries
    {
        /// <summary>
        /// Maps each title to its probability list, using the default ordinal string comparison for
        /// the keys.
        /// </summary>
        private readonly Dictionary<string, List<float>> mProbabilities;

        [PublicAPI]
        public Entries()
        {
            mProbabilities = new Dictionary<string, List<float>>();
        }

        [PublicAPI]
        public int Count => mProbabilities.Count;

        public List<string> Keys => mProbabilities.Keys.ToList();

        [PublicAPI]
        public bool Has(string title)
        {
            return mProbabilities.ContainsKey(title);
        }

        [PublicAPI]
        public List<float> Probabilities(string title)
        {
            // Throws KeyNotFoundException for an unknown title, so call Has first when the title
            // may be absent.
            return mProbabilities[title];
        }

        [PublicAPI]
        public void Set(string title, List<float> probabilities)
        {
            // Replaces any list already held for the title, and stores the caller's list by
            // reference.
            mProbabilities[title] = probabilities;
        }

        [PublicAPI]
        public List<float> Get(string title)
        {
            return mProbabilities[title];
        }

        [PublicAPI]
        public List<string> GetTitles()
        {
            return mProbabilities.Keys.ToList();
        }

        [PublicAPI]
        public void Add(string title, float probability)
        {
            // The title must already have a list from Set; an unknown title throws
            // KeyNotFoundException.
            mProbabilities[title].Add(probability);
        }

        [PublicAPI]
        public void Remove(string title)
        {
            mProbabilities.Remove(title);
        }

        [PublicAPI]
        public void Clear()
        {
            mProbabilities.Clear();
        }

        [PublicAPI]
        public override string ToString()
        {
            var ls = new List<string>();
            foreach (string title in mProbabilities.Keys)
            {
                // Each value gets three decimals in the current culture, so a title "A" with [0.5,
                // 0.25] prints as "A[0.500, 0.250]".
                ls.Add(title + "[" + string.Join(", ", mProbabilities[title].Select(p => p.ToString("F3")).ToArray()) + "]");
            }

            // Entries are joined with "; ", so two titles print as "A[...]; B[...]", and an empty
            // map prints as an empty string.
            return string.Join("; ", ls.ToArray());
        }
    }
}
