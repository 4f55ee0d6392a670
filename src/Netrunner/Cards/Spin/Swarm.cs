/*
 * Advanceable illicit ice whose subroutine count follows its advancement tokens.
 * DoHackySubroutineModification keeps one "trash 1 program unless the Runner pays 3 credits"
 * subroutine per token.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Swarm : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();

            IllicitICE_BadPublicity();
        }

        public override void DoHackySubroutineModification(CardInstance card)
        {
            // Example: 2 tokens with no existing subroutines adds two. Later, at 1 token, the
            // entry at index 0 is removed.
            int targetSubCount = card.AdvancementTokens;

            while (card.VariableSubroutines.Count < targetSubCount)
            {
                Ability repAbility = CardDefinitionUtilities.Instruction_TargetAndTrashOneProgram(CardDefinitionUtilities.Instruction_NestedCreditCost(CreateIndependentSubroutineAbility().Description("Trash 1 program unless the Runner pays 3{credit}."), PlayerSide.Runner, 3).IfNotPaid());

                card.VariableSubroutines.Add(repAbility);
            }

            while (card.VariableSubroutines.Count > targetSubCount)
            {
                // Removing from index 0 drops the earliest added subroutines first.
                card.VariableSubroutines.RemoveAt(0);
            }
        }
    }
}
