/*
 * This card has two parts. After any successful run whose current target is R&D, it may optionally
 * move one virus counter onto itself. A one-click paid ability runs R&D, and a linked trigger on
 * that run's success adds a run-scoped state. That state raises R&D access by the number of
 * counters this card hosts.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6134
    class Conduit : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunEnded).TriggerCondition(data => data.TriggerParameters.SubjectRun.SuccessState == RunSuccessState.Successful
            && data.TriggerParameters.SubjectRun.CurrentTarget is RnD).Instruction().Optional().Effects(
                data => new MoveCounterEffect(1, CounterType.Virus, null, data.SourceCard)
            );

            // X is read when the linked trigger resolves. For example, 3 hosted counters give
            // AgainstRnD(3), which lasts for the rest of the run.
            CardDefinitionUtilities.Instruction_RunRnD(AddPaidAbility(Costs.ONE_CLICK).Description("Run R&D. If successful, access X additional cards when you breach R&D. X is equal to the number of hosted virus counters.")).LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun).
                TriggerCondition(data => data.GameState.CurrentServer is RnD).Instruction().Effects(
                       data => new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(data.SourceCard.VirusCounters), RulesScope.Run)
                    );
        }
    }
}
