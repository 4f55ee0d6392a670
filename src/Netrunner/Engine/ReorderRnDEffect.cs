using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
    /// <summary>
    /// Puts the given cards back on R&amp;D in a chosen order.
    /// </summary>
    public class ReorderRnDEffect : RulesEffect
    {
        public ReorderRnDEffect( List<CardInstance> newOrder )
        {
            mNewOrder = newOrder;
        }

        public override void OnActivate()
        {
            // Checked before GetRange, which cannot take more than the deck holds.
            Asserts.True( mNewOrder.Count <= mGameSession.GameState.RnD.Deck.Count, "Tried to reorder more cards than the cards remaining in R&D" );
            var cardsAtTopOfRnD = mGameSession.GameState.RnD.Deck.GetRange(0, mNewOrder.Count);
            Asserts.True( mNewOrder.All( c => cardsAtTopOfRnD.Contains( c ) ), "Tried to reorder cards with cards that ain't there" );
            // The last card in the list of reordered cards is what's on top of R&D, so we need to
            //  install the cards in reverse order.
            for (var i = mNewOrder.Count - 1; i >= 0; i-- )
            {
                // Each card goes to index 0, so for [A,B,C] the moves are C, B, A and the deck
                // begins A,B,C.
                var card = mNewOrder[i];
                // Force the viz change for the card so anyone inside doesn't see this bit.
                card.RunnerVisibilityOverride = false;
                card.CorpVisibilityOverride = false;
                // Read before the move, so the AI stream receives the card's old position.
                var origIndex = card.GetIndexInZone();
                mGameSession.RulesInterface.MOVE_CARD_INTERNAL( card, CardInstanceZoneType.RnD, null, 0, null, true );
                mGameSession.AiKnowledgeEventStreams?.CardMoved( card, card, CardInstanceZoneType.RnD, CardInstanceZoneType.RnD, origIndex, null, 0, null );
            }
        }

        private List<CardInstance> mNewOrder;
    }
}
