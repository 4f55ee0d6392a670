/*
 * Defines a card that repeatedly makes the Corporation name a card and then deals 1 net damage.
 * The loop continues while that damage trashed a card of the named title. Playing it requires a
 * Runner score of at least 3 and a successful run during the previous turn.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
    public class CompleteImage : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition((data) => data.GameState.RunnerScore >= 3);
            AddPlayCondition((data) => data.GameState.LastTurnHistory.SuccessfulRun());

            // The "loop" label lets the Goto jump back to the naming choice, so every round asks
            // for a fresh name before damage is dealt.
            AddPlayAbility()
                .Instruction()
                .Label("loop")
                .Choice("prediction", (data) => new SelectCardNameRequest(){DecidingPlayer = PlayerSide.Corporation})
                .Effects(data => new DamageEffect(1, DamageType.Net))
                .Goto((data) => HitNamedCard(data) ? "loop" : "end");
        }

        /// <summary>
        /// Takes the last DamageRecord this card produced in the current turn, so only this round's
        /// damage counts. It returns true if any card that damage trashed has a title equal to the
        /// named one.
        /// </summary>
        private bool HitNamedCard(AbilityInvocationData data)
        {
            var namedCard = data.GetTypedDecision<SelectCardNameResponse>("prediction").Name;

            return data.GameState.TurnHistory
                .Where<DamageRecord>(dr => dr.Source.AbilitySource.Data.SourceCard == data.SourceCard)
                .Last()
                .CardsTrashed
                .Any(c => c.Info.Title == namedCard);
        }
    }
}
