/*
 * Keeps one "Runner loses 1 credit" subroutine on the ice per point of total bad publicity. It
 * adds fresh subroutines or removes the oldest ones until the two counts match.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Ireress : CardRules
    {
        public override void DoHackySubroutineModification(CardInstance card)
        {
            // Example: with 3 bad publicity and 5 existing subroutines, the second loop removes
            // the entry at index 0 twice, leaving 3.
            int targetSubCount = card.GameState.GetTotalBadPublicity();

            while (card.VariableSubroutines.Count < targetSubCount)
            {
                Ability repAbility = CreateIndependentSubroutineAbility().Description("The Runner loses 1{credit}.").Instruction().Effects(data =>
                    new LoseCreditsEffect(PlayerSide.Runner, 1));

                card.VariableSubroutines.Add(repAbility);
            }

            while (card.VariableSubroutines.Count > targetSubCount)
            {
                card.VariableSubroutines.RemoveAt(0);
            }
        }
    }
}
