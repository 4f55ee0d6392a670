/*
 * Playing this card resolves two instructions in order: the Corporation gains 8 credits, then the
 * Runner gains 3 credits.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class MedicalResearchFundraiser : CardRules
    {
        public override void OnInstantiate()
        {
            // play: gain 8 <credits>. the runner gains 3 <credits>.
            AddPlayAbility().Instruction().Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 8)).Instruction().Effects((data) => new GainCreditsEffect(PlayerSide.Runner, 3));
        }
    }
}
