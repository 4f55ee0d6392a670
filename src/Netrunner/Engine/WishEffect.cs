/*
 * Creates a brand-new card instance from card info and puts it in its owner's hand, Grip for
 * Runner cards and HQ for everything else, then tells any AI knowledge stream about it.
 */
using System;

namespace Netrunner.Engine
{
    public class WishEffect : RulesEffect
    {
        private CardInfo mCardInfo;

        public WishEffect(CardInfo cardInfo)
        {
            mCardInfo = cardInfo;
        }

        public override void OnActivate()
        {
            var card = new CardInstance(mCardInfo, mGameSession.TimingEngine, mGameSession.GameState, mGameSession.GameState.GetNextId(), mGameSession.GameState.GetNextCardIndex());
            // Identity cards throw instead of being placed.
            if(card.Info.Type == CardType.Identity)
            {
                throw new Exception("Don't wish for identities");
            }
            var zone = (card.Info.Side == PlayerSide.Runner) ? CardInstanceZoneType.Grip : CardInstanceZoneType.HQ;
            mGameSession.RulesInterface.MOVE_CARD_INTERNAL(card, zone);
            mGameSession.AiKnowledgeEventStreams?.CardCreated(card, zone, card.GetIndexInZone(), card.Server);
        }
    }
}
