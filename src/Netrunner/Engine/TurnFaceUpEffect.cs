using System.Collections.Generic;

namespace Netrunner.Engine
{
    /// <summary>
    /// Turns cards face up, reports each one to the AI knowledge stream as seen, and fires one
    /// face-up trigger for the cards whose state actually changed. The same
    /// Archives-or-not-rezzable assert as in turning face down applies.
    /// </summary>
    public class TurnFaceUpEffect : RulesEffect
    {
        public TurnFaceUpEffect( CardInstance card )
        {
            mCardsToTurnFaceUp = new List<CardInstance>() { card };
        }

        public TurnFaceUpEffect( List<CardInstance> cards )
        {
            mCardsToTurnFaceUp = cards;
        }

        public override void OnActivate()
        {
            List<CardInstance> changedCards = new List<CardInstance>();
            foreach (var card in mCardsToTurnFaceUp)
            {
                Asserts.True(( card.Zone == CardInstanceZoneType.Archives || !card.IsRezzableType ), "Don't turn rezzable cards face up or face down unless they are in archives");
                // Cards already face up are still set and reported as seen but left out of the
                // trigger list. For example, two targets with one already face up give a trigger
                // for one card.
                if ( card.CardState != CardState.FaceUp )
                {
                   changedCards.Add( card );
                }

                card.SetCardState( CardState.FaceUp );

                mGameSession.AiKnowledgeEventStreams?.CardSeen( card, card.Zone, card.Server, card.GetIndexInZone() );
            }

            // Fire the trigger once with all the cards that changed; if nothing changed there is nothing to report.
            if ( changedCards.Count > 0 )
            {
                mGameSession.TimingEngine.FireTrigger( new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnCardsTurnedFaceUp,
                    SubjectCardList = changedCards
                } );
            }
        }

        private List<CardInstance> mCardsToTurnFaceUp;
    }
}
