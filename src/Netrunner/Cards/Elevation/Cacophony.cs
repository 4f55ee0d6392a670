/*
 * Gives this card a power counter the first time each turn an agenda is stolen or the Runner
 * trashes a Corporation card, then spends counters for sabotage. Both checks in the first ability
 * must pass: the inline condition filters the event, and FirstTime looks back over the turn
 * history.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        /// <summary>Cacophony (Elevation 006)</summary>
        public class Cacophony : CardRules
        {
            public override void OnInstantiate()
            {
                // A steal always passes this filter, but a trash passes only when the Runner did
                // the trashing and the trashed card belongs to the Corporation.
                AddTriggeredAbility(EventTrigger.OnOtherStolen, EventTrigger.OnOtherTrashed)
                    .TriggerCondition(data => data.TriggerParameters.TriggerType == EventTrigger.OnOtherStolen ||
                    (data.TriggerParameters.IsTrashBySide(PlayerSide.Runner) && data.TriggerParameters.SubjectCard.Info.Side == PlayerSide.Corporation))
                    .TriggerCondition(FirstTime)
                    .Instruction_PlaceCountersOnThis(CounterType.Power, 1);

                // At the end of the Runner's action phase, 2 power counters are asked for as a
                // nested cost, and Sabotage 3 resolves only if they were paid; with 1 counter
                // nothing happens and the counter stays.
                AddTriggeredAbility(EventTrigger.OnRunnerActionPhaseEnd)
                    .Instruction_NestedCost(data => new Costs() { PowerCounters = 2}).IfPaid()
                    .Instruction_Sabotage(3);
            }

            /// <summary>
            /// True only while the turn history holds no agenda-stolen record and no
            /// Runner-attributed trash of a Corporation card, the same two cases the first ability
            /// listens for.
            /// </summary>
            bool FirstTime(AbilityInvocationData data)
            {
                return !data.GameState.TurnHistory.Any<AgendaStolenRecord>() && !data.GameState.TurnHistory.Any<TrashRecord>(tr => tr.IsAttributedToPlayer(PlayerSide.Runner) 
                    && tr.TrashedCard.Info.Side == PlayerSide.Corporation);
            }
        }
    }
}
