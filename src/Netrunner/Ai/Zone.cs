/*
 * Holds one Entries object per card position in a zone, together with the zone type, its server
 * and a restriction. The list order stands for the card order, so a card's index in the zone is
 * the index into mData. The index-based methods do nothing when the index is out of range.
 * GetEntries instead returns a new empty Entries that is never stored, so anything written to it
 * is lost.
 */
using System.Collections.Generic;
using System.Linq;

using Netrunner.Engine;

using JetBrains.Annotations;


namespace Netrunner.Ai
{
    public class Zone
    {
        public CardInstanceZoneType Type;

        public Server Server;

        /// <summary>
        /// Position i holds the Entries for the card at index i in the zone.
        /// </summary>
        private readonly List<Entries> mData;

        public ZoneRestriction Restriction;

        [PublicAPI]
        public Entries GetEntries(int indexInZone)
        {
            // Any negative index, or one past the end, gives a fresh Entries that is not added to
            // the zone.
            if (indexInZone < 0 || indexInZone > (mData.Count - 1))
                return new Entries();

            return mData[indexInZone];
        }

        [PublicAPI]
        public Entries GetEntries(CardInstance card)
        {
            // Relies on the card's own index in the zone matching the position of its Entries in
            // mData.
            return GetEntries(card.GetIndexInZone());
        }

        [PublicAPI]
        public void SetEntries(int indexInZone, Entries entries)
        {
            if (indexInZone < 0 || indexInZone > (mData.Count - 1))
                return;

            mData[indexInZone] = entries;
        }

        [PublicAPI]
        public void MoveToBack(int indexInZone)
        {
            if (indexInZone < 0 || indexInZone > (mData.Count - 1))
                return;

            Entries e = mData[indexInZone];
            // Shifts the later items forward one place and puts the moved item last. For [a, b, c,
            // d], MoveToBack(1) gives [a, c, d, b].
            for (int i = indexInZone; i < mData.Count - 1; ++i)
            {
                mData[i] = mData[i + 1];
            }
            mData[mData.Count - 1] = e;
        }

        public Zone(CardInstanceZoneType cardInstanceZoneType, Server server, ZoneRestriction restriction)
        {
            Type = cardInstanceZoneType;

            // A server is kept only for Corp installed zones; every other zone type stores null,
            // whatever server is passed in.
            if (Type == CardInstanceZoneType.CorpInstalled)
                Server = server;
            else
                Server = null;

            mData = new List<Entries>();

            Restriction = restriction;
        }

        public override string ToString()
        {
            var s = new List<string>();
            for (int i = 0; i < mData.Count; ++i)
            {
                s.Add(i + ". " + mData[i]);
            }

            // string.Format prints a null Server as an empty string, so non-installed zones show
            // only the type before the colon.
            return string.Format("{0} {1}:\n{2}", Type, Server, string.Join("\n", s.ToArray()));
        }

        public int Count => mData.Count;

        public void Add(Entries entries)
        {
            mData.Add(entries);
        }

        public void Insert(int indexInZone, Entries entries)
        {
            // Unlike the other bounds checks, this one accepts an index equal to Count, which
            // appends to the end.
            if (indexInZone < 0 || indexInZone > mData.Count)
                return;

            mData.Insert(indexInZone, entries);
        }

        public void RemoveAt(int indexInZone)
        {
            if (indexInZone < 0 || indexInZone > (mData.Count - 1))
                return;

            mData.RemoveAt(indexInZone);
        }
    }
}
