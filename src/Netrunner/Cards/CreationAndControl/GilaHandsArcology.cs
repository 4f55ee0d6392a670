/*
 * Defines a Corp card with a single paid ability that spends two clicks to gain 3 credits. It has
 * no once-per-turn limit, so it can be used as often as clicks allow.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class GilaHandsArcology : CardRules
        {
            public override void OnInstantiate()
            {
                AddPaidAbility(new Costs()
                        {
                            Clicks = 2
                        })
                    .Description("Gain 3{credit}.")
                    .Instruction()
                    .Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 3));
            }
        }
    }
}
