/*
 * Holds a text entry together with the card instance it came from.
 */
using UnityEngine;

namespace Netrunner.Engine
{
    public class Record
    {
        public string mRecord;
        public CardInstance mSource;

        /// <summary>
        /// Stores both arguments as given, without checks.
        /// </summary>
        public Record(string record, CardInstance source)
        {
            mRecord = record;
            mSource = source;
        }
    }
}
