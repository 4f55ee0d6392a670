/*
 * Notification contract for card knowledge changes: shuffles, a card being seen, hidden, created,
 * swapped, moved or advanced, and the end of a breach or an access. A location is passed as a zone
 * type, a zone index and a Server. The interface sets no order of calls and returns nothing to the
 * caller.
 */
using System.Collections.Generic;

namespace Netrunner.Engine
{
    public interface IAIKnowledgeEventStream
    {
        void DeckShuffled(CardInstanceZoneType shuffledZone, List<CardInstance> shuffledDeck);
        void CardSeen(CardInstance card, CardInstanceZoneType zoneSeenIn, Server serverSeenIn, int indexSeenAt);
        void CardHidden(CardInstance card);
        void CardCreated(CardInstance card, CardInstanceZoneType zoneType, int index, Server server);
        void CardsSwapped(CardInstance cardA, CardInstanceZoneType zoneTypeA, int zoneIndexA, Server serverA, CardInstance cardB, CardInstanceZoneType zoneTypeB, int zoneIndexB, Server serverB);
        /// <summary>
        /// Source and destination are separate CardInstance arguments, so an implementer must not
        /// assume one instance covers both positions.
        /// </summary>
        void CardMoved(CardInstance sourceCard, CardInstance destinationCard, CardInstanceZoneType sourceZoneType, CardInstanceZoneType destinationZoneType, int sourceZoneIndex, Server sourceServer, int destinationZoneIndex, Server destinationServer);
        void CardAdvanced(CardInstance card, CardInstanceZoneType zoneAdvancedIn, Server serverAdvancedIn, int indexAdvancedAt);
        void BreachEnded(List<CardInstance> cardsAccessed);
        void AccessEnded(CardInstance cardAccessed);
    }
}
