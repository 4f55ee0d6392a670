/*
 * The play ability runs any server. During that run, the first other card encountered is bypassed.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class InsideJob : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_RunAnyServer();

            // The helper limits the encounter trigger to the first encounter of the run. Later
            // encounters are not bypassed.
            CardDefinitionUtilities
                .TriggerCondition_FirstEncounterThisRun(AddTriggeredAbility(EventTrigger.OnOtherEncountered))
                .Instruction()
                .Effects(dtData => new BypassEffect());
        }
    }
}
