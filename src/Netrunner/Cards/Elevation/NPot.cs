/*
 * Defines ice with its own paid ability for the Runner: during an encounter with this ice, 3
 * credits breaks 1 of its subroutines. Its subroutines end the run unconditionally, then at threat
 * level 2 or more, then at threat level 4 or more.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Elevation
{
    public class NPot : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.IcebreakingConditions(
                CardDefinitionUtilities.IcebreakingInstruction(
                    AddPaidAbility(Costs.FromCredits(3))
                        .ActivationPlayer(PlayerSide.Runner)
                        .Description("Break 1 subroutine on this ice.")
                    , 1)
                    .Tag(AbilityTag.Icebreaking))
                .AbilityCondition(data => data.SourceCard == data.GameState.EncounteredIce);
            Subroutine_EndTheRun();
            // Returning null gives no effect, so the run continues below the threshold. At threat
            // level 3, this subroutine ends the run and the next one would not.
            AddSubroutineAbility("If the threat level is 2 or greater, end the run.")
                .Instruction().Effects(data => data.GameState.GetThreatLevel() < 2 ? null : new EndTheRunEffect());
            AddSubroutineAbility("If the threat level is 4 or greater, end the run.")
                .Instruction().Effects(data => data.GameState.GetThreatLevel() < 4 ? null : new EndTheRunEffect());
        }
    }
}
