/*
 * Rebuilds the ice's variable end-the-run subroutines so that their count equals five minus the
 * Corp's score, adding new ones or dropping ones from the front of the list.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Hive : CardRules
    {
        public override void DoHackySubroutineModification(CardInstance card)
        {
            // Math.Max clamps the count at 0. A score of 3 gives 2 subroutines, and a score of 7
            // gives 0 rather than -2.
            int targetSubCount = Math.Max(0, 5 - card.GameState.CorpScore);

            while (card.VariableSubroutines.Count < targetSubCount)
            {
                Ability repAbility = CardDefinitionUtilities.Instruction_EndTheRun(CreateIndependentSubroutineAbility().Description("End the run"));

                card.VariableSubroutines.Add(repAbility);
            }

            while (card.VariableSubroutines.Count > targetSubCount)
            {
                card.VariableSubroutines.RemoveAt(0);
            }
        }
    }
}
