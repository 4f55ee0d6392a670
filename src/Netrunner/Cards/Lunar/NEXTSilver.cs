/*
 * Keeps the variable subroutines at one end-the-run subroutine for each rezzed NEXT ice that the
 * game state counts, adding or removing subroutines to match.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class NEXTSilver : CardRules
    {
        public override void DoHackySubroutineModification(CardInstance card)
        {
            int target = card.GameState.RezzedNEXTIce();
            while (card.VariableSubroutines.Count < target)
            {
                var newSub = CreateIndependentSubroutineAbility()
                               .Description("End the run")
                               .Instruction_EndTheRun();
                card.VariableSubroutines.Add(newSub);
            }
            // Subroutines are removed from index 0. With 3 held and a target of 1, two are
            // dropped.
            while (card.VariableSubroutines.Count > target)
            {
                card.VariableSubroutines.RemoveAt(0);
            }
        }
    }
}
