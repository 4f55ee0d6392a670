using Netrunner.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Ai
{
    /// <summary>
    /// Tracks what one side can infer about hidden cards. Each zone is an ordered list of position
    /// entries. Each entry maps every title still possible there to one probability per copy of
    /// that title. mInverseIndex lists, for each title, every entry that holds it, and must be kept
    /// in step with the entries. A mismatch makes later lookups throw. Every public method takes
    /// mLock. The lock can be re-entered by the same thread, so nested calls such as CardSeen from
    /// CardMoved do not block.
    /// </summary>
    public class AiKnowledgeStream : IAIKnowledgeEventStream
    {
        /// <summary>
        /// This is a fixed number of Normalize passes with no convergence check. Each pass visits
        /// every entry and every title.
        /// </summary>
        private const Int32 SOLVER_ITERATIONS = 10;

        private readonly object mLock = new object();

        private readonly PlayerSide mPlayerSide;
        private readonly CGameState mStartingState;
        private readonly List<Zone> mZones;

        /// <summary>
        /// List of all card titles that the Corporation is aware of through game start or card reveal
        /// </summary>
        private readonly List<String> mCorpDistinctCardTitles;

        /// <summary>
        /// List of all card titles that the Runner is aware of through game start or card reveal
        /// </summary>
        private readonly List<String> mRunnerDistinctCardTitles;

        /// <summary>
        /// maxCopies counts card instances seen for the title, both in the starting piles and
        /// created later. It sets the length of every probability list for the title and the total
        /// that Normalize scales that title to.
        /// </summary>
        private readonly Dictionary<String, (CardType type, Boolean canBeAdvanced, Int32 maxCopies)> mCardInfoByTitle;

        private readonly Dictionary<String, List<Entries>> mInverseIndex;

        /// <summary>
        /// Set by every change to the entries, so Normalize only does work when something changed
        /// since the last query.
        /// </summary>
        private Boolean mIsDirty = false;

        private void Log(String msg)
        {
            // Logs only while the game session asks for AI thinking to be logged.
            if (!mStartingState.HACK_GetGameSession().LogAiThinking)
                return;
            Utilities.Log(mPlayerSide.ToString() + ": " + msg);
        }

        /// <summary>
        /// Finds a zone by type and restriction. Corp-installed zones are also keyed by server ID,
        /// so server must be non-null for them. Other zone types ignore server, which makes HQ,
        /// R&amp;D, Stack, Grip and Archives single zones. A lookup that misses creates and keeps
        /// an empty zone.
        /// </summary>
        private Zone GetZone(CardInstanceZoneType cardInstanceZoneType, Server server, ZoneRestriction restriction)
        {
            Zone foundZone = mZones.FirstOrDefault(zone =>
            {
                if (zone.Type == cardInstanceZoneType)
                {
                    if (cardInstanceZoneType != CardInstanceZoneType.CorpInstalled || zone.Server.InstanceID == server.InstanceID)
                    {
                        return restriction == zone.Restriction;
                    }
                }
                return false;
            });

            if (foundZone == null)
            {
                Zone zoneNew = new Zone(cardInstanceZoneType, server, restriction);
                mZones.Add(zoneNew);
                foundZone = zoneNew;
            }

            return foundZone;
        }

        /// <summary>
        /// Gives each of num positions a fresh entry in which every known title of that side is
        /// possible, each copy at 1/N, where N is the number of distinct titles. Example: with 4
        /// distinct titles, a 3-copy title gets [0.25, 0.25, 0.25] in every entry; Normalize later
        /// rescales this. R&amp;D and HQ use Corp titles and every other zone uses Runner titles.
        /// mInverseIndex must already hold a list for every title.
        /// </summary>
        private void SetStartingZoneData(CardInstanceZoneType cardInstanceZoneType, Server server, Int32 num)
        {
            List<String> distinctCardTitles = (cardInstanceZoneType == CardInstanceZoneType.RnD || cardInstanceZoneType == CardInstanceZoneType.HQ)
                ? mCorpDistinctCardTitles : mRunnerDistinctCardTitles;
            Single perCardProbability = 1.0f / distinctCardTitles.Count;

            Zone zoneData = GetZone(cardInstanceZoneType, server, ZoneRestriction.Unrestricted);
            for (Int32 i = 0; i < num; i++)
            {
                Entries entries = new Entries();
                foreach (String cardTitle in distinctCardTitles)
                {
                    entries.Set(cardTitle, Enumerable.Repeat(perCardProbability, mCardInfoByTitle[cardTitle].maxCopies).ToList());
                    mInverseIndex[cardTitle].Add(entries);
                }
                zoneData.Add(entries);
            }
        }

        /// <summary>
        /// Only installed Corp cards are restricted. The card's own type decides the zone, so a
        /// server's ice and its root cards live in separate zones. Upgrades in remote servers fall
        /// through to the shared root restriction.
        /// </summary>
        private static ZoneRestriction GetRestriction(CardInstanceZoneType cardInstanceZoneType, Server server, CardType cardType)
        {
            if (cardInstanceZoneType == CardInstanceZoneType.CorpInstalled)
            {
                if (cardType == CardType.ICE)
                    return ZoneRestriction.OnlyIce;

                if (cardType == CardType.Asset || cardType == CardType.Agenda)
                    return ZoneRestriction.UpgradesOneAssetOrAgenda;

                if (cardType == CardType.Upgrade && server is CentralServer)
                    return ZoneRestriction.OnlyUpgrades;

                return ZoneRestriction.UpgradesOneAssetOrAgenda;
            }

            return ZoneRestriction.Unrestricted;
        }

        /// <summary>
        /// Order matters here. Titles and copy counts from all four starting piles must be gathered
        /// before any entry is built, because entries are sized by maxCopies and every title needs
        /// an inverse-index list first.
        /// </summary>
        public AiKnowledgeStream(CGameState startingState, PlayerSide playerSide)
        {
            mPlayerSide = playerSide;
            mStartingState = startingState;
            mZones = new List<Zone>();
            mCardInfoByTitle = new Dictionary<String, (CardType type, Boolean canBeAdvanced, Int32 maxCopies)>();
            mCorpDistinctCardTitles = new List<String>();
            mRunnerDistinctCardTitles = new List<String>();

            // First, initialise external data
            List<List<CardInstance>> decksDeterminingKnownCardTitles = new List<List<CardInstance>> {
                startingState.RnD.Deck, startingState.HQ.Hand, startingState.Stack, startingState.GetGripForRevealOrTrash()
            };
            foreach (List<CardInstance> deck in decksDeterminingKnownCardTitles)
            {
                // The list is compared by reference to choose the side whose titles it adds to.
                List<String> cardTitles = (deck == startingState.RnD.Deck || deck == startingState.HQ.Hand)
                    ? mCorpDistinctCardTitles : mRunnerDistinctCardTitles;
                foreach (CardInstance card in deck)
                {
                    // Each instance adds one copy, so three instances of a title give a maxCopies
                    // of 3.
                    Int32 numPriorCopies = 0;
                    if (mCardInfoByTitle.ContainsKey(card.Info.Title))
                        numPriorCopies = mCardInfoByTitle[card.Info.Title].maxCopies;
                    mCardInfoByTitle[card.Info.Title] = (
                        type: card.Info.Type, canBeAdvanced: card.GetFinalCanBeAdvanced(), maxCopies: numPriorCopies + 1
                    );
                    if (!cardTitles.Contains(card.Info.Title))
                        cardTitles.Add(card.Info.Title);
                }
            }
            // Both sides' titles key the same dictionary. A title listed for both sides shares one
            // list.
            mInverseIndex = new Dictionary<String, List<Entries>>();
            foreach (String title in mCorpDistinctCardTitles)
                mInverseIndex[title] = new List<Entries>();
            foreach (String title in mRunnerDistinctCardTitles)
                mInverseIndex[title] = new List<Entries>();

            // Then, use said external data to initialise internal data
            SetStartingZoneData(CardInstanceZoneType.RnD, startingState.RnD, startingState.RnD.Deck.Count);
            SetStartingZoneData(CardInstanceZoneType.HQ, startingState.HQ, startingState.HQ.Hand.Count);
            SetStartingZoneData(CardInstanceZoneType.Stack, null, startingState.Stack.Count);
            SetStartingZoneData(CardInstanceZoneType.Grip, null, startingState.GripCountForRevealOrTrash);

            // Finally, the player already knows the cards in their own hand
            List<CardInstance> knownCards = mPlayerSide == PlayerSide.Corporation ? startingState.HQ.Hand : startingState.GetGripForRevealOrTrash();
            CardInstanceZoneType knownZoneType = mPlayerSide == PlayerSide.Corporation ? CardInstanceZoneType.HQ : CardInstanceZoneType.Grip;
            Server knownServer = mPlayerSide == PlayerSide.Corporation ? startingState.HQ : null;
            // The hand index is passed as the entry index, which relies on the zone's entries
            // lining up with the hand order.
            for (Int32 i = 0; i < knownCards.Count; i++)
                CardSeen(knownCards[i], knownZoneType, knownServer, i);
        }

        #region Interface methods
        /// <summary>
        /// Registers a card that appears mid-game. It raises the title's copy count and lengthens
        /// every existing list for the title. It then adds a new entry pinned to the card at the
        /// given position.
        /// </summary>
        public void CardCreated(CardInstance card, CardInstanceZoneType zoneType, Int32 index, Server server)
        {
            lock (mLock)
            {
                List<String> distinctCardTitles = card.Info.Side == PlayerSide.Corporation ? mCorpDistinctCardTitles : mRunnerDistinctCardTitles;

                ZoneRestriction restriction = GetRestriction(zoneType, server, card.Info.Type);
                Zone zone = GetZone(zoneType, server, restriction);

                // If this card is being inserted at the end of the zone, index will be -1
                if (index == -1)
                    index = zone.Count;

                String title = card.Info.Title;

                // Since the card is new, it doesn't yet exist in global counts and needs to be added now
                Int32 numPriorCopies = 0;
                if (mCardInfoByTitle.ContainsKey(title))
                    numPriorCopies = mCardInfoByTitle[title].maxCopies;

                mCardInfoByTitle[title] = (
                    type: card.Info.Type, canBeAdvanced: card.GetFinalCanBeAdvanced(), maxCopies: numPriorCopies + 1
                );
                if (!distinctCardTitles.Contains(title))
                    distinctCardTitles.Add(title);

                Int32 maxCopies = mCardInfoByTitle[title].maxCopies;

                // Set all pre-existing card counts to include the new card
                if (mInverseIndex.ContainsKey(title))
                {
                    foreach (Entries entries in mInverseIndex[title])
                    {
                        // Existing weight is kept and spread over the new copy count. Example:
                        // [0.3, 0.3] with maxCopies now 3 becomes [0.2, 0.2, 0.2].
                        Single newProbability = entries.Probabilities(title).Sum() / maxCopies;
                        entries.Set(title, Enumerable.Repeat(newProbability, maxCopies).ToList());
                    }
                }

                // Create a new set of entries specifically for this card, with 100% probability of existing in the current location
                Single thisCardProbability = 1.0f / maxCopies;
                Entries entriesForThisCard = new Entries();
                entriesForThisCard.Set(title, Enumerable.Repeat(thisCardProbability, maxCopies).ToList());
                if (!mInverseIndex.ContainsKey(title))
                    mInverseIndex[title] = new List<Entries>();
                mInverseIndex[title].Add(entriesForThisCard);

                zone.Insert(index, entriesForThisCard);

                // A negative source probability marks a creation, which only changes the log text.
                FinaliseCardMove(card, zone, zoneType, index, -1.0f);
            }
        }

        /// <summary>
        /// Exchanges the entries of two positions. A's entry takes B's slot and B's entry takes A's
        /// slot. For reading, an index of -1 is resolved to the first position pinned to that
        /// card's title.
        /// </summary>
        public void CardsSwapped(CardInstance cardA, CardInstanceZoneType zoneTypeA, Int32 zoneIndexA, Server serverA,
                                 CardInstance cardB, CardInstanceZoneType zoneTypeB, Int32 zoneIndexB, Server serverB)
        {
            lock (mLock)
            {
                ZoneRestriction restrictionA = GetRestriction(zoneTypeA, serverA, cardA.Info.Type);
                ZoneRestriction restrictionB = GetRestriction(zoneTypeB, serverB, cardB.Info.Type);

                Zone zoneDataA = GetZone(zoneTypeA, serverA, restrictionA);
                Zone zoneDataB = GetZone(zoneTypeB, serverB, restrictionB);

                Int32 indexA = zoneIndexA;
                Int32 indexB = zoneIndexB;

                Zone destZoneData = zoneDataB;
                Zone srcZoneData = zoneDataA;

                // If this card is being moved to the "end" of the zone, -1 will be supplied as the index
                Int32 destIndex = zoneIndexB;
                Int32 srcIndex = zoneIndexA;

                CardInstanceZoneType destZoneType = zoneTypeB;
                CardInstanceZoneType srcZoneType = zoneTypeA;

                if (indexA == -1)
                    indexA = GetIndexOfFirstCertain(zoneDataA, cardA.Info.Title);
                if (indexB == -1)
                    indexB = GetIndexOfFirstCertain(zoneDataB, cardB.Info.Title);

                if (destIndex == -1)
                    destIndex = destZoneData.Count;
                if (srcIndex == -1)
                    srcIndex = srcZoneData.Count;

                // If either card is visible to the player, make sure both swapped entries are known before moving them
                if (cardA.CanBeSeenByPlayer(mPlayerSide) || cardB.CanBeSeenByPlayer(mPlayerSide))
                {
                    Log(cardA.Info.Title + " and " + cardB.Info.Title + " visible for move, calling CardSeen from CardsSwapped:");
                    CardSeen(cardA, zoneTypeA, serverA, zoneIndexA);
                    CardSeen(cardB, zoneTypeB, serverB, zoneIndexB);
                }

                Entries zoneEntriesA = zoneDataA.GetEntries(indexA);
                Entries zoneEntriesB = zoneDataB.GetEntries(indexB);

                // Both positions must still allow their card's title. Otherwise tracking has
                // drifted, and this throws rather than guessing.
                if (!zoneEntriesA.Has(cardA.Info.Title) || !zoneEntriesB.Has(cardB.Info.Title))
                    throw new Exception($"({mPlayerSide}) AI card tracking data has somehow gotten out of sync! A card move " +
                                        "somewhere was probably untracked.");

                // Only the first copy's probability is captured. It is passed on, but used only
                // for log text.
                Single itemAPreMoveProb = zoneEntriesA.Probabilities(cardA.Info.Title)[0];
                Single itemBPreMoveProb = zoneEntriesB.Probabilities(cardB.Info.Title)[0];

                // Rearrange the entries to their new positions, but retain probabilities for the card stored in that entry
                if (destZoneType == CardInstanceZoneType.Archives)
                {
                    // An entry entering Archives is first moved to the back and then written
                    // there, so it always lands in the last Archives position.
                    destZoneData.MoveToBack(destIndex);
                    destIndex = destZoneData.Count - 1;
                }
                if (srcZoneType == CardInstanceZoneType.Archives)
                {
                    srcZoneData.MoveToBack(srcIndex);
                    srcIndex = srcZoneData.Count - 1;
                }

                destZoneData.SetEntries(destIndex, zoneEntriesA);
                srcZoneData.SetEntries(srcIndex, zoneEntriesB);

                FinaliseCardMove(cardA, destZoneData, destZoneType, destIndex, itemAPreMoveProb);
                FinaliseCardMove(cardB, srcZoneData, srcZoneType, srcIndex, itemBPreMoveProb);
            }
        }

        /// <summary>
        /// After a move into a zone hidden from this side, that zone is re-mixed so the card's seen
        /// position stops being known. This covers HQ for the Runner, the Grip for the Corp, and a
        /// facedown card in Archives for either side. Restrictions are applied after the mixing,
        /// and the state is marked for renormalising.
        /// </summary>
        private void FinaliseCardMove(CardInstance destinationCard, Zone destinationZone, CardInstanceZoneType destinationZoneType,
                                      Int32 destinationZoneIndex, Single sourceProbability = -1.0f)
        {
            // Cards moved into a zone whose contents are hidden from the player need their knowledge mixed with the
            // other hidden cards of that zone, so that the position of a card the player saw moving in is no longer
            // considered known.
            if (mPlayerSide == PlayerSide.Runner && destinationZoneType == CardInstanceZoneType.HQ)
            {
                Log("Keeping HQ knowledge mixed for Runner by calling DeckShuffled from CardMoved:");
                DeckShuffled(CardInstanceZoneType.HQ, destinationCard.GameState.HQ.Hand);
            }
            else if (mPlayerSide == PlayerSide.Corporation && destinationZoneType == CardInstanceZoneType.Grip)
            {
                Log("Keeping Grip knowledge mixed for Corp by calling DeckShuffled from CardMoved:");
                DeckShuffled(CardInstanceZoneType.Grip, destinationCard.GameState.GetGripForRevealOrTrash());
            }
            else if (destinationZoneType == CardInstanceZoneType.Archives && !destinationCard.CanBeSeenByPlayer(mPlayerSide))
            {
                Log($"Keeping Archives facedown knowledge mixed by calling " +
                    $"DeckShuffled from {(sourceProbability < 0.0f ? "CardCreated" : "CardMoved")}:");
                DeckShuffled(CardInstanceZoneType.Archives, destinationCard.GameState.Archives.Discard);
            }

            ApplyRestrictions(destinationZone);
            mIsDirty = true;
        }

        /// <summary>
        /// Moves one entry between positions, possibly within the same zone. The entry carries its
        /// probabilities with it.
        /// </summary>
        public void CardMoved(CardInstance sourceCard, CardInstance destinationCard,
                              CardInstanceZoneType sourceZoneType, CardInstanceZoneType destinationZoneType,
                              Int32 sourceZoneIndex, Server sourceServer,
                              Int32 destinationZoneIndex, Server destinationServer)
        {
            lock (mLock)
            {
                ZoneRestriction sourceRestriction = GetRestriction(sourceZoneType, sourceServer, sourceCard.Info.Type);
                ZoneRestriction destinationRestriction = GetRestriction(destinationZoneType, destinationServer, destinationCard.Info.Type);

                Zone sourceZone = GetZone(sourceZoneType, sourceServer, sourceRestriction);
                Zone destinationZone = GetZone(destinationZoneType, destinationServer, destinationRestriction);

                // If this card is being moved from or into the "end" of the zone, -1 will be supplied as the index
                if (sourceZoneIndex == -1)
                    sourceZoneIndex = GetIndexOfFirstCertain(sourceZone, sourceCard.Info.Title);
                // Within one zone, "end" is Count - 1 because the entry will leave its old slot.
                // Example: in a zone of 5, moving index 1 to the end inserts at 5, removes index
                // 1, and leaves the entry at index 4.
                if (destinationZoneIndex == -1)
                    destinationZoneIndex = sourceZone == destinationZone ? destinationZone.Count - 1 : destinationZone.Count;

                // If the player can see the moved card, make sure its entry is known before moving it
                if (sourceCard.CanBeSeenByPlayer(mPlayerSide) || destinationCard.CanBeSeenByPlayer(mPlayerSide))
                {
                    // The source entry is pinned before it moves, so certain knowledge travels
                    // with it.
                    Log(sourceCard.Info.Title + " visible for move, calling CardSeen from CardMoved:");
                    CardSeen(sourceCard, sourceZoneType, sourceServer, sourceZoneIndex);
                }

                Entries sourceZoneEntries = sourceZone.GetEntries(sourceZoneIndex);
                if (!sourceZoneEntries.Has(sourceCard.Info.Title))
                    throw new Exception($"({mPlayerSide}) AI card tracking data has somehow gotten out of sync! A card move " +
                                        "somewhere was probably untracked.");

                Single itemPreMoveProb = sourceZoneEntries.Probabilities(sourceCard.Info.Title)[0];

                // If the card moves further back within the same zone, the insertion index is shifted by the entry still in place
                if (sourceZone == destinationZone && destinationZoneIndex > sourceZoneIndex)
                {
                    // Example: moving index 1 to index 3 inserts at 4. Removing index 1 then
                    // leaves the entry at 3.
                    destinationZone.Insert(destinationZoneIndex + 1, sourceZoneEntries);
                }
                else
                {
                    destinationZone.Insert(destinationZoneIndex, sourceZoneEntries);
                }

                // If the source and destination zone are the same, the source entry may have been shifted by the insertion
                if (sourceZone == destinationZone && sourceZoneIndex >= destinationZoneIndex)
                    sourceZoneIndex++;

                // Example: moving index 3 to index 1 inserts at 1, which pushes the original entry
                // to 4 before it is removed.
                sourceZone.RemoveAt(sourceZoneIndex);

                FinaliseCardMove(destinationCard, destinationZone, destinationZoneType, destinationZoneIndex, itemPreMoveProb);
            }
        }

        /// <summary>
        /// Pins the entry at the seen position to exactly this title. A negative index is accepted
        /// and ignored.
        /// </summary>
        public void CardSeen(CardInstance card, CardInstanceZoneType zoneSeenIn, Server serverSeenIn, Int32 indexSeenAt)
        {
            lock (mLock)
            {
                if (indexSeenAt < 0)
                    return;  // This card is unknown and that's okay; it may reveal later

                String title = card.Info.Title;
                if (!mInverseIndex.ContainsKey(title))
                {
                    throw new Exception($"({mPlayerSide}) '{title}' not found in inverse index.");
                }
                Int32 maxCopies = mCardInfoByTitle[title].maxCopies;

                ZoneRestriction restriction = GetRestriction(zoneSeenIn, serverSeenIn, card.Info.Type);
                Zone zone = GetZone(zoneSeenIn, serverSeenIn, restriction);

                // The entry is dropped from every title's list before it is cleared, so no list
                // keeps an entry that no longer holds its title.
                Entries cardEntry = zone.GetEntries(indexSeenAt);

                // If this card entry is already known to be this card, there is nothing to update
                if (cardEntry.Count == 1 && cardEntry.Has(title))
                    return;

                // Remove this entry from all inverse indexes; we'll set it to the card's name after
                foreach (List<Entries> inverseEntries in mInverseIndex.Values)
                    inverseEntries.Remove(cardEntry);

                // Clear the probability distribution list...
                cardEntry.Clear();

                // ... and set this card entry to 100% probability of being the revealed card
                Single perCardProb = 1.0f / maxCopies;
                cardEntry.Set(title, Enumerable.Repeat(perCardProb, maxCopies).ToList());
                mInverseIndex[title].Add(cardEntry);

                // Update inverse index for possible cards - if we know where all the cards in the pool are, we
                // erase probabilities for all other cards
                if (GetCountCopiesCertain(title) == maxCopies)
                {
                    // Every copy's position is now certain, so the title is stripped from all
                    // other entries that still list it. The loop runs backwards because it removes
                    // as it goes, and single-title entries are left alone.
                    List<Entries> inverseEntries = mInverseIndex[title];
                    for (Int32 i = inverseEntries.Count - 1; i >= 0; i--)
                    {
                        Entries entries = inverseEntries[i];
                        if (entries.Count != 1)
                        {
                            entries.Remove(title);
                            inverseEntries.RemoveAt(i);
                        }
                    }
                }

                ApplyRestrictions(zone);
                mIsDirty = true;
            }
        }

        /// <summary>
        /// Re-mixes the zone a card was hidden into. Only three cases mix: HQ for the Runner, the
        /// Grip for the Corp, and Archives for the Runner. All other cases return unchanged.
        /// </summary>
        public void CardHidden(CardInstance card)
        {
            lock (mLock)
            {
                List<CardInstance> deckMoved;
                if (mPlayerSide == PlayerSide.Runner && card.Zone == CardInstanceZoneType.HQ)
                {
                    deckMoved = card.GameState.HQ.Hand;
                }
                else if (mPlayerSide == PlayerSide.Corporation && card.Zone == CardInstanceZoneType.Grip)
                {
                    deckMoved = card.GameState.GetGripForRevealOrTrash();
                }
                else if (mPlayerSide == PlayerSide.Runner && card.Zone == CardInstanceZoneType.Archives)
                {
                    deckMoved = card.GameState.Archives.Discard;
                } else {
                    return;
                }

                Log($"Keeping {card.Zone} knowledge mixed by calling DeckShuffled from CardHidden:");
                DeckShuffled(card.Zone, deckMoved);
            }
        }

        /// <summary>
        /// Replaces every unknown entry in a zone with the average of all unknown entries. This
        /// keeps per-title totals while forgetting which position held what. Example: unknown
        /// entries {A:[0.5, 0.5]} and {B:[1]} both become {A:[0.25, 0.25], B:[0.5]}.
        /// </summary>
        public void DeckShuffled(CardInstanceZoneType shuffledZone, List<CardInstance> shuffledDeck)
        {
            lock (mLock)
            {
                // No mixing happens while the timing engine reports no turn state. An empty deck
                // falls through and ends with no unknown cards.
                if (shuffledDeck.Count > 0 && shuffledDeck[0].GameState.HACK_GetTimingEngine().GetTurnState() == TurnState.None)
                    return;

                // Always the unrestricted zone with no server, so this only applies to zones that
                // are not Corp-installed.
                Zone zoneData = GetZone(shuffledZone, null, ZoneRestriction.Unrestricted);

                // Entry index i is matched to deck card i, so the counts must agree.
                if (zoneData.Count != shuffledDeck.Count)
                    throw new Exception($"({mPlayerSide}) AI knowledge got out of sync, {shuffledZone} count doesn't match");

                Entries totalizedEntries = new Entries();
                Int32 numUnknownCards = 0;
                for (Int32 i = 0; i < zoneData.Count; i++)
                {
                    Entries entriesAtIndex = zoneData.GetEntries(i);

                    // If this card is known, skip
                    if (shuffledZone == CardInstanceZoneType.Archives && shuffledDeck[i].CanBeSeenByPlayer(mPlayerSide))
                        continue;

                    // Only Archives keeps visible cards in place. In every other zone all entries
                    // are mixed, including pinned ones.
                    numUnknownCards++;

                    // If this card is unknown, create a consolidated / average probability vector for the set of unknown cards
                    foreach (String title in entriesAtIndex.Keys)
                    {
                        List<Single> probabilitiesForTitle = entriesAtIndex.Get(title);
                        if (!totalizedEntries.Has(title))
                        {
                            // A copy is stored, so the summing below does not change the source
                            // entry.
                            totalizedEntries.Set(title, probabilitiesForTitle.ToList());
                        }
                        else
                        {
                            List<Single> consolidatedProbabilities = totalizedEntries.Get(title);
                            for (Int32 j = 0; j < probabilitiesForTitle.Count; j++)
                            {
                                consolidatedProbabilities[j] += probabilitiesForTitle[j];
                            }
                        }
                    }
                }

                // Nothing to mix, and this also avoids dividing by zero below.
                if (numUnknownCards == 0)
                    return;

                Single distributionFactor = 1.0f / numUnknownCards;
                for (Int32 i = 0; i < zoneData.Count; i++)
                {
                    // If this card is known, skip
                    if (shuffledZone == CardInstanceZoneType.Archives && shuffledDeck[i].CanBeSeenByPlayer(mPlayerSide))
                        continue;

                    Entries targetEntry = zoneData.GetEntries(i);
                    
                    // Erase probability map for this entry from all tracking except the zone; we'll assign new probabilities to this entry
                    foreach (List<Entries> entriesOfTitle in mInverseIndex.Values)
                        entriesOfTitle.Remove(targetEntry);
                    targetEntry.Clear();

                    // Update probability maps only for this entry; since all unknown cards are being shuffled, all unknown cards share a "new"
                    // probability distribution that we infer from what we could already see counts-wise (but, not card identity-wise)
                    foreach (String title in totalizedEntries.Keys)
                    {
                        // Each total is divided by the number of unknown entries, so each mixed
                        // entry again sums to what one entry held on average.
                        List<Single> avgedProbabilities = totalizedEntries.Get(title).Select(p => p * distributionFactor).ToList();
                        targetEntry.Set(title, avgedProbabilities);
                        if (!mInverseIndex.ContainsKey(title))
                            throw new Exception($"({mPlayerSide}) '{title}' not found in inverse index.");
                        mInverseIndex[title].Add(targetEntry);
                    }
                }

                mIsDirty = true;
            }
        }

        /// <summary>
        /// Removes every title that cannot be advanced from the advanced card's entry. Only
        /// installed cards with a known position are accepted, and a card this side can see is left
        /// as it is.
        /// </summary>
        public void CardAdvanced(CardInstance card, CardInstanceZoneType zoneAdvancedIn, Server serverAdvancedIn, Int32 indexAdvancedAt)
        {
            lock (mLock)
            {
                if (serverAdvancedIn == null || indexAdvancedAt < 0)
                    throw new NotImplementedException($"({mPlayerSide}) Can {card} be advanced while not installed?");

                // Don't need to remove card from probability possibilities when it's already been revealed or is known (it's already at 100%)
                if (card.CanBeSeenByPlayer(mPlayerSide))
                    return;

                ZoneRestriction restriction = GetRestriction(zoneAdvancedIn, serverAdvancedIn, card.Info.Type);
                Zone zone = GetZone(zoneAdvancedIn, serverAdvancedIn, restriction);

                Entries cardEntry = zone.GetEntries(indexAdvancedAt);

                foreach (String title in cardEntry.GetTitles())
                {
                    if (!mCardInfoByTitle[title].canBeAdvanced)
                    {
                        cardEntry.Remove(title);
                        if (!mInverseIndex.ContainsKey(title))
                            throw new Exception($"({mPlayerSide}) '{title}' not found in inverse index.");
                        mInverseIndex[title].Remove(cardEntry);
                    }
                }

                // Removing titles can leave a root with a single certain asset or agenda, so
                // restrictions run again.
                ApplyRestrictions(zone);
                mIsDirty = true;
            }
        }

        public void BreachEnded(List<CardInstance> cardsAccessed)
        {
            lock (mLock)
            {
                // Only the Runner loses knowledge of HQ ordering after a breach
                if (mPlayerSide == PlayerSide.Runner && cardsAccessed.Count > 0)
                {
                    // The first accessed card is used only to reach the game state. An empty list
                    // changes nothing.
                    Log("Keeping HQ knowledge mixed by calling DeckShuffled from BreachEnded:");
                    DeckShuffled(CardInstanceZoneType.HQ, cardsAccessed[0].GameState.HQ.Hand);
                }
            }
        }

        public void AccessEnded(CardInstance cardAccessed)
        {
            lock (mLock)
            {
                if (mPlayerSide == PlayerSide.Runner)
                {
                    // Outside of a breach, the Runner loses knowledge of HQ ordering after each access
                    var isOutOfBreachState = !cardAccessed.GameState.HACK_GetTimingEngine().DEBUG_GetStateStack().Any(state => state is Breach);
                    if (isOutOfBreachState)
                    {
                        Log("Keeping HQ knowledge mixed by calling DeckShuffled from AccessEnded:");
                        DeckShuffled(CardInstanceZoneType.HQ, cardAccessed.GameState.HQ.Hand);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Applies only to the Runner's knowledge. First, every title whose type cannot sit in the
        /// zone is removed. Then, in a root, once one entry is certainly an asset or an agenda,
        /// assets and agendas are removed from every other entry. Example: root entries {agenda X}
        /// and {asset Y, upgrade Z} leave the second entry as {upgrade Z}.
        /// </summary>
        private void ApplyRestrictions(Zone zone)
        {
            // Corp's zones don't have restrictions because they simplify to a single RnD/HQ zone where servers are concerned
            if (mPlayerSide == PlayerSide.Corporation)
                return;

            for (Int32 entryIndex = 0; entryIndex < zone.Count; entryIndex++)
            {
                Entries targetEntry = zone.GetEntries(entryIndex);
                foreach (String cardTitle in targetEntry.GetTitles())
                {
                    CardType cardType = mCardInfoByTitle[cardTitle].type;
                    Boolean cardInvalidForRestriction = false;

                    if (zone.Restriction == ZoneRestriction.OnlyUpgrades)
                    {
                        // A card can't exist on the current server if it's not an upgrade, and the server is not considered a "root"
                        if (cardType != CardType.Upgrade)
                        {
                            cardInvalidForRestriction = true;
                        }
                    }
                    else if (zone.Restriction == ZoneRestriction.OnlyIce)
                    {
                        if (cardType != CardType.ICE)
                        {
                            cardInvalidForRestriction = true;
                        }
                    }
                    else if (zone.Restriction == ZoneRestriction.UpgradesOneAssetOrAgenda && cardType != CardType.Upgrade
                        && cardType != CardType.Asset && cardType != CardType.Agenda)
                    {
                        cardInvalidForRestriction = true;
                    }

                    if (cardInvalidForRestriction)
                    {
                        targetEntry.Remove(cardTitle);
                        if (!mInverseIndex.ContainsKey(cardTitle))
                            throw new Exception($"({mPlayerSide}) '{cardTitle}' not found in inverse index.");
                        mInverseIndex[cardTitle].Remove(targetEntry);
                        continue;
                    }
                }
            }

            // Consolidate possible restrictions for a title-specific linking card - E.g., two agendas or two assets
            if (zone.Restriction == ZoneRestriction.UpgradesOneAssetOrAgenda)
            {
                // Only the first entry whose possible types are exactly one asset or agenda type
                // is used as the anchor.
                Int32 specificIndex = -1;
                for (Int32 entryIndex = 0; entryIndex < zone.Count; entryIndex++)
                {
                    List<CardType> possibleTypes = GetPossibleCardTypes(zone.GetEntries(entryIndex));
                    if (possibleTypes.Count == 1)
                    {
                        CardType possibleType = possibleTypes[0];
                        if (possibleType == CardType.Asset || possibleType == CardType.Agenda)
                        {
                            specificIndex = entryIndex;
                            break;
                        }
                    }
                }
                if (specificIndex > -1)
                {
                    for (Int32 entryIndex = 0; entryIndex < zone.Count; entryIndex++)
                    {
                        if (entryIndex != specificIndex)
                        {
                            Entries targetEntry = zone.GetEntries(entryIndex);
                            foreach (String cardTitle in targetEntry.GetTitles())
                            {
                                CardType cardType = mCardInfoByTitle[cardTitle].type;
                                if (cardType == CardType.Asset || cardType == CardType.Agenda)
                                {
                                    targetEntry.Remove(cardTitle);
                                    if (!mInverseIndex.ContainsKey(cardTitle))
                                        throw new Exception($"({mPlayerSide}) '{cardTitle}' not found in inverse index.");
                                    mInverseIndex[cardTitle].Remove(targetEntry);
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Utilities
        /// <summary>
        /// Returns the first position whose entry holds only this title, and throws if there is
        /// none.
        /// </summary>
        private static Int32 GetIndexOfFirstCertain(Zone zone, String title)
        {
            for (Int32 i = 0; i < zone.Count; i++)
            {
                Entries entry = zone.GetEntries(i);
                if (entry.Count == 1 && entry.Has(title))
                    return i;
            }
            throw new NotImplementedException($"Unhandled -1 index found for {title} in {zone}");
        }

        /// <summary>
        /// Looking up a zone that does not exist yet creates it empty.
        /// </summary>
        public void PrintZone(CardInstanceZoneType cardInstanceZoneType, Server server = null,
                              ZoneRestriction zoneRestriction = ZoneRestriction.Unrestricted)
        {
            lock (mLock)
            {
                Log(GetZone(cardInstanceZoneType, server, zoneRestriction).ToString());
            }
        }

        /// <summary>
        /// Counts copies, not probabilities. Each possible title that passes checkFunc adds its
        /// full copy count. Example: two passing titles with 3 and 1 copies give 4. A card this
        /// side can see returns 1 without calling checkFunc.
        /// </summary>
        public Int32 GetCountTotalPossibleCardCopiesWhere(CardInstance card, Func<(CardType type, Boolean canBeAdvanced, Int32 maxCopies), Boolean> checkFunc)
        {
            lock (mLock)
            {
                Int32 count = 0;

                if (card.CanBeSeenByPlayer(mPlayerSide))
                    return 1;

                Normalize();

                Entries entry = GetZone(card.Zone, card.Server, GetRestriction(card.Zone, card.Server, card.Info.Type)).GetEntries(card);
                foreach (String cardTitle in entry.GetTitles())
                {
                    if (checkFunc(mCardInfoByTitle[cardTitle]))
                    {
                        count += entry.Get(cardTitle).Count;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Gets a probability dictionary of card type probabilities for a given card.
        /// </summary>
        /// <returns>A Dictionary of Key: CardType, Value: Float probability from 0 to 1</returns>
        public Dictionary<CardType, Single> GetCardTypeProbabilities(CardInstance card)
        {
            lock (mLock)
            {
                Dictionary<CardType, Single> probabilities = new Dictionary<CardType, Single>();

                if (card == null)
                    return probabilities;

                if (card.CanBeSeenByPlayer(mPlayerSide))
                {
                    // A visible card is certainly its own type.
                    probabilities[card.Info.Type] = 1.0f;
                    return probabilities;
                }

                Normalize();
                ZoneRestriction restriction = GetRestriction(card.Zone, card.Server, card.Info.Type);
                Zone zone = GetZone(card.Zone, card.Server, restriction);
                Entries cardEntry = zone.GetEntries(card);

                // After Normalize each entry sums to about 1, so the per-type sums form a
                // distribution.
                foreach (String title in cardEntry.GetTitles())
                {
                    CardType definiteCardType = mCardInfoByTitle[title].type;
                    List<Single> cardProbabilities = cardEntry.Get(title);

                    if (!probabilities.ContainsKey(definiteCardType))
                        probabilities[definiteCardType] = 0.0f;

                    foreach (Single probability in cardProbabilities)
                        probabilities[definiteCardType] += probability;
                }

                return probabilities;
            }
        }

        /// <summary>
        /// Returns true or false depending on whether the full card info is known for a given card instance, either because
        /// the player can see it or because its position in its zone is known for certain. Cards in Cold Storage are
        /// assumed not known.
        /// </summary>
        /// <param name="card">The card instance being queried</param>
        /// <returns>True if the card is known about, false if not</returns>
        public Boolean IsCardKnown(CardInstance card)
        {
            lock (mLock)
            {
                if (card.CanBeSeenByPlayer(mPlayerSide))
                    return true;

                if (card.Zone == CardInstanceZoneType.ColdStorage)
                {
                    Log($"AiKnowledgeStream WARNING: {card} is in Cold Storage " +
                        "but IsCardKnown was requested; assuming not known.");
                    return false;  // We need this so the engine doesn't halt for every card that ever gets sent to cold storage
                }

                // Known means only one title is left possible at the card's position.
                return GetZone(card.Zone, card.Server, GetRestriction(card.Zone, card.Server, card.Info.Type)).GetEntries(card).Count == 1;
            }
        }

        /// <summary>
        /// Counts entries that hold only this title, that is, copies whose position is certain.
        /// </summary>
        public Int32 GetCountCopiesCertain(String title)
        {
            lock (mLock)
            {
                if (!mInverseIndex.ContainsKey(title))
                    throw new Exception($"({mPlayerSide}) '{title}' not found in inverse index.");
                Int32 count = 0;
                foreach (Entries entries in mInverseIndex[title])
                    if (entries.Count == 1)
                        count++;
                return count;
            }
        }

        /// <summary>
        /// Returns distinct types in first-seen order.
        /// </summary>
        private List<CardType> GetPossibleCardTypes(Entries entries)
        {
            List<CardType> cardTypes = new List<CardType>();
            foreach (String title in entries.GetTitles())
            {
                CardType type = mCardInfoByTitle[title].type;
                if (!cardTypes.Contains(type))
                    cardTypes.Add(type);
            }
            return cardTypes;
        }

        /// <summary>
        /// Gets the probability, according to the AI's knowledge, that this card is a specific type.
        /// </summary>
        /// <param name="unknownCard">An unknown card instance.</param>
        /// <param name="titleToCheck">A title to check to see if this card is or isn't.</param>
        /// <returns>A float between 0 and 1, representing whether this card could be an X to X% certainty.</returns>
        public Single GetProbabilityCardHasTitle(CardInstance unknownCard, String titleToCheck)
        {
            lock (mLock)
            {
                if (unknownCard.CanBeSeenByPlayer(mPlayerSide))
                    return unknownCard.Info.Title == titleToCheck ? 1.0f : 0.0f;

                Normalize();
                ZoneRestriction restriction = GetRestriction(unknownCard.Zone, unknownCard.Server, unknownCard.Info.Type);
                Zone zone = GetZone(unknownCard.Zone, unknownCard.Server, restriction);
                Entries entry = zone.GetEntries(unknownCard);
                if (!entry.Has(titleToCheck))
                    return 0.0f;

                // Find the sum of the probabilities of the card being the title we are inquiring about, based on the (unknown) card
                // being in its known deck
                Single probabilitySum = 0.0f;
                // Sums over all copies of the title, so the result is the chance the card is any
                // copy of it.
                foreach (Single titleProbability in entry.Get(titleToCheck))
                    probabilitySum += titleProbability;
                return probabilitySum;
            }
        }

        /// <summary>
        /// Gets the cards that the AI thinks this card could be, from the player's knowledge, and the probability that it is correct for each card given.
        /// </summary>
        /// <param name="unknownCard">An unknown card instance.</param>
        /// <returns>A Dictionary of Key: Card instance, Value: Float probability from 0 to 1</returns>
        public Dictionary<CardInstance, Single> GetPossibleCards(CardInstance unknownCard, CGameState gameState)
        {
            lock (mLock)
            {
                // A card the player can see is certainly itself
                if (unknownCard.CanBeSeenByPlayer(mPlayerSide))
                    return new Dictionary<CardInstance, Single> { { unknownCard, 1.0f } };

                Normalize();
                ZoneRestriction restriction = GetRestriction(unknownCard.Zone, unknownCard.Server, unknownCard.Info.Type);
                Zone zone = GetZone(unknownCard.Zone, unknownCard.Server, restriction);
                Entries entry = zone.GetEntries(unknownCard);

                Dictionary<CardInstance, Single> possibleCards = new Dictionary<CardInstance, Single>();
                foreach (CardInstance cardInstance in gameState.AllCardInstances)
                {
                    // Every instance of the same side with a possible title gets that title's
                    // first-copy value, so copies of one title get the same value.
                    if (cardInstance.Info.Side == unknownCard.Info.Side && entry.Has(cardInstance.Info.Title))
                        possibleCards[cardInstance] = entry.Probabilities(cardInstance.Info.Title)[0];
                }
                return possibleCards;
            }
        }

        /// <summary>
        /// Runs only when something changed, and only when a query needs probabilities. Example:
        /// with one copy each of A and B and entries {A:0.5, B:0.5} and {B:1}, B's total of 1.5 is
        /// scaled to 1, each entry is rescaled to sum to 1, and repeated passes push the first
        /// entry toward A.
        /// </summary>
        private void Normalize()
        {
            if (!mIsDirty)
                return;

            // The flag is cleared before the passes. Every caller holds mLock, so no change can
            // slip in between.
            mIsDirty = false;

            // This technique is called Sinkhorn Probability Normalization. It repeatedly normalizes each entry's
            // probabilities to sum to one, then each title's probabilities across all entries to sum to its copy count.

            for (Int32 iteration = 0; iteration < SOLVER_ITERATIONS; iteration++)
            {
                // Normalize probabilities over card zones
                foreach (Zone zone in mZones)
                {
                    for (Int32 entryIndex = 0; entryIndex < zone.Count; entryIndex++)
                    {
                        Entries entries = zone.GetEntries(entryIndex);
                        Single probabilitySum = 0.0f;
                        foreach (String title in entries.Keys)
                            foreach (Single probability in entries.Probabilities(title))
                                probabilitySum += probability;
                        Single probabilityFactor = 1 / probabilitySum;
                        foreach (String title in entries.Keys)
                            for (Int32 i = 0; i < entries.Probabilities(title).Count; i++)
                                entries.Probabilities(title)[i] *= probabilityFactor;
                    }
                }

                // Normalize for probabilities across zones
                foreach (String title in mCardInfoByTitle.Keys)
                {
                    if (!mInverseIndex.ContainsKey(title))
                        throw new Exception($"({mPlayerSide}) '{title}' not found in inverse index.");
                    Int32 maxCopies = mCardInfoByTitle[title].maxCopies;
                    Single sumOfProbabilities = mInverseIndex[title].Sum(e => e.Get(title).Sum());
                    // Example: a 2-copy title whose probabilities sum to 0.5 gets a factor of 4.
                    Single normalizationFactor = maxCopies / sumOfProbabilities;
                    foreach (Entries entries in mInverseIndex[title])
                    {
                        List<Single> probabilityList = entries.Get(title);
                        for (Int32 i = 0; i < probabilityList.Count; i++)
                            probabilityList[i] *= normalizationFactor;
                    }
                }
            }
        }
        #endregion
    }
}
