/*
 * Defines an advanceable Corp card that trashes itself to gain 2 credits per advancement token on
 * it. For example, 4 tokens give 8 credits, and 0 tokens give none.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class ThomasHaas : CardRules
        {
            public override void OnInstantiate()
            {
                StaticAbility_CanBeAdvanced();
                AddPaidAbility(Costs.TRASH)
                    .Description("Gain 2{credit} for each advancement token on Thomas Haas.")
                    .Instruction()
                    .Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 2 * data.SourceCard.AdvancementTokens));
            }
        }
    }
}
