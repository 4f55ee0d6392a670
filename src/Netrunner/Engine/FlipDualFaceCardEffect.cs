/*
 * Turns a dual-faced card to its other face when activated, leaving the flip itself to the card
 * instance.
 */
using System.Dynamic;

namespace Netrunner.Engine
{
    public class FlipDualFaceCardEffect : RulesEffect
    {
        private CardInstance mCard;

        public FlipDualFaceCardEffect(CardInstance card)
        {
            mCard = card;
        }

        public override void OnActivate()
        {
            mCard.FlipDualFaceCard();
        }
    }
}
