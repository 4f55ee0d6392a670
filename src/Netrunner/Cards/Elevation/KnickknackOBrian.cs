/*
 * On the Runner's first run of a turn, lets the Runner trash another installed card to gain
 * credits equal to that card's printed cost and draw 1. The trash cost and the payout meet only
 * through the turn history: GetPrintedCostOfTrashedCard reads the latest trash record, which is
 * the one the cost just wrote.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        /// <summary>Knickknack O'Brian (Elevation 026)</summary>
        public class KnickknackOBrian : CardRules
        {
            public override void OnInstantiate()
            {
                // The choosable cards are the rig minus this card, so the Runner can never trash
                // Knickknack itself to pay.
                var cost = Costs.EffectCost.Trash(1, ecc => ecc.GameState.Rig.FindAll(ci => ci != ecc.SourceCard),
                    "Trash 1 of your other installed cards");

                // The trigger fires only while no run-start record is in the turn history, and
                // AbilityCondition requires another installed card so the cost can be paid at all.
                AddTriggeredAbility(EventTrigger.OnRunBegin).Optional()
                    .TriggerCondition(data => data.GameState.TurnHistory.None<RunStartRecord>())
                    .AbilityCondition(data => data.GameState.Rig.Any(card => card != data.SourceCard))
                    .Instruction_NestedEffectCost(cost).IfPaid()
                    .Instruction()
                    .Effects(data => new RulesEffect[] {
                        new GainCreditsEffect(PlayerSide.Runner, GetPrintedCostOfTrashedCard(data)),
                        new DrawCardsEffect(PlayerSide.Runner, 1)
                    });
            }

            /// <summary>
            /// Takes the most recent trash record of the turn, so this must run right after the
            /// cost is paid; if any link is null the gain is 0. Example: trashing a card with
            /// printed cost 3 gives 3 credits.
            /// </summary>
            static int GetPrintedCostOfTrashedCard(AbilityInvocationData data)
            {
                return data.GameState.TurnHistory.OfType<TrashRecord>().LastOrDefault()?.TrashedCard?.Info?.Cost ?? 0;
            }
        }
    }
}
