using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Liberation
{
    public class SDobrado : CardRules
    {
        public override void OnInstantiate()
        {
            // Both encounter abilities only check that the server is central. The Threat 4 one
            // counts ice encounters stamped after the latest run start and fires only when exactly
            // 1 is found, i.e. on the first encounter of the run. Paying 1 click then bypasses
            // that ice.
            CardDefinitionUtilities.Instruction_RunACentral(AddPlayAbility());
            
            // When the Runner encounters the first piece of ice during a run on a central server: bypass it.

            CardDefinitionUtilities.TriggerCondition_FirstEncounterThisRun(AddTriggeredAbility(new EventTrigger[]{ EventTrigger.OnOtherEncountered })
                .TriggerCondition(data => data.GameState.CurrentServer is CentralServer))
                .Instruction().Effects(dtData => new BypassEffect());
            
            // Threat 4: When the Runner encounters the first piece of ice this run on a central server, they may pay 1 click to bypass it.
            CardDefinitionUtilities.Instruction_NestedCost(CardDefinitionUtilities.Threat(AddTriggeredAbility(new []{EventTrigger.OnOtherEncountered}),4)
                                       .Optional()
                                       .TriggerCondition(data => data.GameState.CurrentServer is CentralServer)
                                       .TriggerCondition(data => 
                                           data.GameState.TurnHistory.Where<IceEncounteredRecord>(ier => ier.Timestamp > data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp).Count() == 1),
                costsFunc: data => Costs.ONE_CLICK).IfPaid()
                .Instruction().Effects(dtData => new BypassEffect());
        }
    }
}
