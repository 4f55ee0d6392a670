/*
 * The Corporation picks one ice from all ice in the game and gains as many credits as it carries
 * advancement tokens, possibly zero.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Commercialization : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Targets_CorpPicksOneOf(data => data.GameState.GetAllIce()).Effects(data => new GainCreditsEffect(PlayerSide.Corporation, data.GetTarget().AdvancementTokens));
        }
    }
}
