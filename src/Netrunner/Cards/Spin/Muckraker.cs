/*
 * Illicit ice with bad publicity and four subroutines. Traces of strength 1, 2 and 3 each give 1
 * tag on success, and a final subroutine ends the run only if the Runner is tagged.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Muckraker : CardRules
    {
        public override void OnInstantiate()
        {
            IllicitICE_BadPublicity();
            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(1) – If successful, give the Runner 1 tag."), 1, data => new TagsEffect(1));
            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(2) – If successful, give the Runner 1 tag."), 2, data => new TagsEffect(1));
            CardDefinitionUtilities.Instruction_Trace(AddSubroutineAbility("Trace(3) – If successful, give the Runner 1 tag."), 3, data => new TagsEffect(1));

            // InstructionCondition is a lambda over GameState, so it reads the tag state when it
            // is evaluated, not when the card is set up.
            AddSubroutineAbility("End the run if the Runner is tagged.").Instruction().InstructionCondition(data => data.GameState.IsRunnerTagged()).Effects(_ => new EndTheRunEffect());
        }
    }
}
