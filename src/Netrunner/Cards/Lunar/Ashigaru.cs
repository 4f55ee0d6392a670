/*
 * Resizes the card's variable subroutine list to the Corporation's hand size, and each added entry
 * is an End-the-run subroutine.
 */
using System;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class Ashigaru : CardRules
    {
        public override void DoHackySubroutineModification(CardInstance card)
        {
            var handCount = card.GameState.HQ.Hand.Count;
            //Expand subroutines to the required amount
            while (card.VariableSubroutines.Count < handCount)
            {
                var newSubroutine = CreateIndependentSubroutineAbility().Description("End the run").Instruction_EndTheRun();
                card.VariableSubroutines.Add(newSubroutine);
            }
            //Remove any extra
            while (card.VariableSubroutines.Count > handCount)
            {
                // Removal is from index 0, so the oldest entries go first; for example, 3
                // subroutines with a 1-card hand drops two of them.
                card.VariableSubroutines.RemoveAt(0);
            }
        }
    }
}
