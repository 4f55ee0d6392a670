/*
 * Turns cards face down and tells the AI knowledge stream that each card is hidden. The assert
 * allows this only for cards in Archives or cards that cannot be rezzed. No trigger is fired.
 */
using System.Collections.Generic;

namespace Netrunner.Engine
{
    public class TurnFaceDownEffect : RulesEffect
    {
        public TurnFaceDownEffect( CardInstance card )
        {
            mCardsToTurnFaceDown = new List<CardInstance>() { card };
        }

        public TurnFaceDownEffect( List<CardInstance> cards )
        {
            // Keeps the caller's list rather than copying it.
            mCardsToTurnFaceDown = cards;
        }

        public override void OnActivate()
        {
            foreach (var card in mCardsToTurnFaceDown)
            {
                Asserts.True(( card.Zone == CardInstanceZoneType.Archives || !card.IsRezzableType ), "Don't turn rezzable cards face up or face down unless they are in archives");
                card.SetCardState( CardState.FaceDown );

                mGameSession.AiKnowledgeEventStreams?.CardHidden( card );
            }
        }

        private List<CardInstance> mCardsToTurnFaceDown;
    }
}
