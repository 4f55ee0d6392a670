/*
 * Play ability that resolves two effects in array order: the Corporation gains 3 credits, then
 * draws 1 card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class GreenLevelClearance : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Effects(data => new RulesEffect[] { new GainCreditsEffect(PlayerSide.Corporation, 3), new DrawCardsEffect(PlayerSide.Corporation, 1) });
        }
    }
}
