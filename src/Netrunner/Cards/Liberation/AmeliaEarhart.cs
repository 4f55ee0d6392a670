/*
 * Defines two triggered abilities. When a run ends on HQ or R&D with at least three cards
 * accessed, one power counter is placed on this card. At the start of each Runner turn, the player
 * may spend three power counters and trash this card to make the Corporation lose 10 credits.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class AmeliaEarhart : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnRunEnded)
                                                                   .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget is HQ ||
                                                                                             data.TriggerParameters.SubjectRun.CurrentTarget is RnD)
                                                                   .AbilityCondition(AccessedThreeOrMoreCardsDuringRun), CounterType.Power, 1);
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
               .Optional().Instruction_NestedCost(data => new Costs {PowerCounters = 3, TrashThis = true})
               .IfPaid().Instruction()
               .Effects(data => new LoseCreditsEffect(PlayerSide.Corporation, 10));
        }

        private bool AccessedThreeOrMoreCardsDuringRun(AbilityInvocationData data)
        {
            var run = data.TriggerParameters.SubjectRun;
            // Single expects exactly one start record in this turn's history matching the run, so
            // the run must have begun this turn.
            var runStartRecord = data.GameState.TurnHistory.Where<RunStartRecord>(r => r.Run == run).Single();
            // Only accesses stamped after that start count: 2 accesses gives false, 3 gives true.
            return data.GameState.TurnHistory.CountWhere<CardAccessedRecord>(r => r.Timestamp > runStartRecord.Timestamp) >= 3;
        }
    }
}
