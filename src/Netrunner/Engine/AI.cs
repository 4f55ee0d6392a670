/*
 * Relays game events that reveal or change card information to the Corp and Runner AI knowledge
 * streams held by a GameSession, alongside a few global constants. Each event method of
 * AiKnowledgeEventStreams follows the same two steps. First, when the session's LogAiThinking flag
 * is set and at least one side's stream exists, it writes a one-line log entry. Then it passes the
 * unchanged arguments to the Corp stream and afterwards to the Runner stream, skipping whichever
 * is null. The relay keeps no state beyond the session reference, so which AIs receive an event
 * depends on the session's stream properties at the moment of each call.
 */
using Netrunner;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Netrunner.Engine
{
    public static class NetrunnerGlobals
    {
        public const string LatestComprehensiveRulesForComments = "v24.03";

        /// <summary>
        /// These are static readonly rather than const because Version is a class; each is built
        /// once when the type is first initialized.
        /// </summary>
        public static readonly Version ClientVersion = new Version(0, 6);
        public static readonly Version ServerVersion = new Version(0, 6);
    }
	
	/// <summary>
	/// Implements the same IAIKnowledgeEventStream interface it calls into, so it can stand
	/// wherever one stream is expected while fanning every call out to two.
	/// </summary>
	public class AiKnowledgeEventStreams : IAIKnowledgeEventStream
	{
		/// <summary>
		/// Read on every call instead of caching the two streams, so streams attached to or cleared
		/// from the session after construction are still honoured.
		/// </summary>
		private readonly GameSession mGameSession;

        public AiKnowledgeEventStreams(GameSession gameSession)
	    {
	        mGameSession = gameSession;
	    }
		
		public void DeckShuffled(CardInstanceZoneType shuffledZone, List<CardInstance> shuffledDeck)
		{
            if ( mGameSession.LogAiThinking )
            {
                // The stream check keeps the log silent when no AI would receive the event, even
                // with LogAiThinking on.
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    Utilities.Log($"AiKnowledgeStream: DeckShuffled {shuffledZone} {shuffledDeck} ({shuffledDeck.Count} cards)");
                }
            }
			
			// Corp is always notified before Runner; if the Corp handler throws, the Runner call
			// on the next line is not reached.
			mGameSession.CorpAiKnowledgeEventStream?.DeckShuffled(shuffledZone, shuffledDeck);
            mGameSession.RunnerAiKnowledgeEventStream?.DeckShuffled(shuffledZone, shuffledDeck);
		}
		
		public void CardSeen(CardInstance card, CardInstanceZoneType zoneSeenIn, Server serverSeenIn, int indexSeenAt)
		{
            if ( mGameSession.LogAiThinking )
            {
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    Utilities.Log($"AiKnowledgeStream: CardSeen {card} {zoneSeenIn} {serverSeenIn} {indexSeenAt}");
                }
            }
			
			// Forwards the zone, server and index unchanged; receivers get the exact position
			// where the card became visible.
			mGameSession.CorpAiKnowledgeEventStream?.CardSeen(card, zoneSeenIn, serverSeenIn, indexSeenAt);
            mGameSession.RunnerAiKnowledgeEventStream?.CardSeen(card, zoneSeenIn, serverSeenIn, indexSeenAt);
		}
		
		public void CardHidden(CardInstance card)
		{
            if ( mGameSession.LogAiThinking )
            {
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    Utilities.Log($"AiKnowledgeStream: CardHidden {card}");
                }
            }
			
			// Only the card is passed, so a receiver must locate it from its own records to forget
			// what it knew.
			mGameSession.CorpAiKnowledgeEventStream?.CardHidden(card);
            mGameSession.RunnerAiKnowledgeEventStream?.CardHidden(card);
		}

        public void CardCreated(CardInstance card, CardInstanceZoneType zoneType, int index, Server server)
        {
            if ( mGameSession.LogAiThinking )
            {
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    Utilities.Log($"AiKnowledgeStream: CardCreated {card} {zoneType} {index} {server}");
                }
            }

            // The argument order here is zone, index, server, unlike CardSeen, which passes zone,
            // server, index.
            mGameSession.CorpAiKnowledgeEventStream?.CardCreated(card, zoneType, index, server);
            mGameSession.RunnerAiKnowledgeEventStream?.CardCreated(card, zoneType, index, server);
        }

        public void CardsSwapped(CardInstance cardA, CardInstanceZoneType zoneTypeA, int zoneIndexA, Server serverA, CardInstance cardB, CardInstanceZoneType zoneTypeB, int zoneIndexB, Server serverB)
        {
            if ( mGameSession.LogAiThinking )
            {
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    Utilities.Log($"AiKnowledgeStream: CardsSwapped {cardA} {zoneTypeA} {zoneIndexA} {serverA} <=> {cardB} {zoneTypeB} {zoneIndexB} {serverB}");
                }
            }

            // Both positions are passed so each receiver can update the location of either card
            // from one call.
            mGameSession.CorpAiKnowledgeEventStream?.CardsSwapped(cardA, zoneTypeA, zoneIndexA, serverA, cardB, zoneTypeB, zoneIndexB, serverB);
            mGameSession.RunnerAiKnowledgeEventStream?.CardsSwapped(cardA, zoneTypeA, zoneIndexA, serverA, cardB, zoneTypeB, zoneIndexB, serverB);
        }

        public void CardMoved(CardInstance sourceCard, CardInstance destinationCard, CardInstanceZoneType sourceZoneType, CardInstanceZoneType destinationZoneType, int sourceZoneIndex, Server sourceServer, int destinationZoneIndex, Server destinationServer)
        {
            if ( mGameSession.LogAiThinking )
            {
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    // The log names only sourceCard, although destinationCard is also forwarded to
                    // both streams below.
                    Utilities.Log($"AiKnowledgeStream: CardMoved {sourceCard} {sourceZoneType} {sourceServer} {sourceZoneIndex} => {destinationZoneType} {destinationServer} {destinationZoneIndex}");
                }
            }
            
            // Source and destination card instances are passed separately, letting receivers map
            // knowledge of the old instance onto the new one.
            mGameSession.CorpAiKnowledgeEventStream?.CardMoved(sourceCard, destinationCard, sourceZoneType, destinationZoneType, sourceZoneIndex, sourceServer, destinationZoneIndex, destinationServer);
            mGameSession.RunnerAiKnowledgeEventStream?.CardMoved(sourceCard, destinationCard, sourceZoneType, destinationZoneType, sourceZoneIndex, sourceServer, destinationZoneIndex, destinationServer);
        }
        
        public void CardAdvanced(CardInstance card, CardInstanceZoneType zoneAdvancedIn, Server serverAdvancedIn, int indexAdvancedAt)
        {
            if ( mGameSession.LogAiThinking )
            {
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    Utilities.Log($"AiKnowledgeStream: CardAdvanced {card} {zoneAdvancedIn} {serverAdvancedIn} {indexAdvancedAt}");
                }
            }
            
            mGameSession.CorpAiKnowledgeEventStream?.CardAdvanced(card, zoneAdvancedIn, serverAdvancedIn, indexAdvancedAt);
            mGameSession.RunnerAiKnowledgeEventStream?.CardAdvanced(card, zoneAdvancedIn, serverAdvancedIn, indexAdvancedAt);
        }
        
        public void BreachEnded(List<CardInstance> cardsAccessed)
        {
            if ( mGameSession.LogAiThinking )
            {
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    // The generic string.Join formats each card with ToString, comma-separated;
                    // for an empty list the entry ends right after the label.
                    Utilities.Log("AiKnowledgeStream: BreachEnded " + string.Join<CardInstance>(",", cardsAccessed));
                }
            }
            
            // The same list object goes to both streams, so a change one receiver makes to it is
            // visible to the other.
            mGameSession.CorpAiKnowledgeEventStream?.BreachEnded(cardsAccessed);
            mGameSession.RunnerAiKnowledgeEventStream?.BreachEnded(cardsAccessed);
        }
        
        public void AccessEnded(CardInstance cardAccessed)
        {
            if ( mGameSession.LogAiThinking )
            {
                if ( mGameSession.CorpAiKnowledgeEventStream != null || mGameSession.RunnerAiKnowledgeEventStream != null )
                {
                    Utilities.Log($"AiKnowledgeStream: AccessEnded {cardAccessed}");
                }
            }
            
            // Sent once per accessed card, whereas BreachEnded above carries the whole set at the
            // close of a breach.
            mGameSession.CorpAiKnowledgeEventStream?.AccessEnded(cardAccessed);
            mGameSession.RunnerAiKnowledgeEventStream?.AccessEnded(cardAccessed);
        }
	}
}
