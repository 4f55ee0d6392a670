/*
 * The play ability offers two options: gain 2 credits, or expose one installed Corporation card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Infiltration : CardRules
    {
        public override void OnInstantiate()
        {
            // The chain ends on the second option's Instruction. Because of that, the Runner's
            // target pick among installed Corporation cards and the trailing expose effect attach
            // to the expose option only, not to the gain option.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPlayAbility()
                                                             .Instruction()
                                                             .Options()
                                                             .Option("Gain 2{credit}")
                                                             .Instruction()
                                                             .Effects(data => new GainCreditsEffect(
                                                                          PlayerSide.Runner,
                                                                          2)
                                                                     )
                                                             .Option("Expose 1 card")
                                                             .Instruction(),
                                                         data => data.GameState.GetInstalledCorpCards())
            .Effects(data => new ExposeEffect(data.GetTarget()));
        }
    }
}
