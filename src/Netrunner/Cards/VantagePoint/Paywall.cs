/*
 * Makes the Runner lose 1 credit at each encounter with this ice. It adds one subroutine, built
 * through Instructions_NestedNegateCreditCost_Effect, that applies EndTheRunEffect unless the
 * Runner pays 1 credit.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Paywall : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounter)
                .Instruction()
                .Effects(data => new LoseCreditsEffect(PlayerSide.Runner, 1));

            CardDefinitionUtilities.Instructions_NestedNegateCreditCost_Effect( AddSubroutineAbility("End the run unless the Runner pays 1{credit}."),
                                                PlayerSide.Runner, 1, data => new EndTheRunEffect());

        }
    }
}
