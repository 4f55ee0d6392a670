using UnityEngine;

namespace Netrunner.Engine
{
    /// <summary>
    /// Utility class for generating unique IDs.
    /// </summary>
    public class IdGenerator
    {
        private int mNextID;

        /// <summary>
        /// Return an unique ID.
        /// </summary>
        /// <returns>The next unique ID</returns>
        public int GetNextId()
        {
            // When disabled, the counter stays put and every call repeats the last ID returned.
            if (EnableIncrement)
            {
                mNextID++;
            }
            return mNextID;
        }

        public bool EnableIncrement = true;

        /// <summary>
        /// Instantiate a default IdGenerator
        /// </summary>
        public IdGenerator()
        {

        }

        /// <summary>
        /// Instantiate an IdGenerator from another IdGenerator.
        /// </summary>
        /// <param name="original">Original IdGenerator to copy</param>
        public IdGenerator(IdGenerator original)
        {
            EnableIncrement = original.EnableIncrement;
            // The copy continues from the same counter, so both generators return identical next
            // IDs.
            mNextID = original.mNextID;
        }
    }
}
