/*
 * Runner rules for an optional, once-per-turn breach trigger. On breaching HQ or R&D during a run
 * in which no subroutine has been broken, the Runner accesses 1 more card for the rest of that
 * run.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class MercuryChromeLibertador : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(
                EventTrigger.OnBreach
                )
                .Optional()
                .OncePerTurn()
                .TriggerCondition(data => data.TriggerParameters.SubjectServer is HQ or RnD)
                .TriggerCondition(data => data.GameState.RunState != RunState.None)
                .TriggerCondition(BrokeNoSubsThisRun)
                .Instruction()
                .Effects(dtData => new StateCreationEffect(
                    ModifyAccessAmountState.AgainstHQOrRnD(1),
                    RulesScope.Run
                ));
        }

        private bool BrokeNoSubsThisRun(AbilityInvocationData data)
        {
            // Finds the current run from the latest RunStartRecord in this turn's history. The
            // assertion fails loudly if no such record exists. Any subroutine broken after that
            // start timestamp makes the condition false.
            RunStartRecord? thisRunStart = data.GameState.TurnHistory.LastOfTypeOrNull<RunStartRecord>();
            Asserts.NotNull(thisRunStart);

            return !data.GameState.TurnHistory
                .Any((SubroutineBrokenRecord r) => r.Timestamp > thisRunStart.Timestamp);
        }
    }
}
