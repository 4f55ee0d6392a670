/*
 * Lets the Runner charge up when a run on R&D begins, but only if this turn's history has no
 * earlier run start that targeted R&D.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class CaptainPadmaIsbisterIntrepidExplorer : CardRules
    {
        public override void OnInstantiate()
        {
            // Both trigger conditions must hold before the optional charge-up prompt is offered to
            // the Runner.
            CardDefinitionUtilities.Instruction_ChargeUp(AddTriggeredAbility(EventTrigger.OnRunBegin)
                                 .Optional()
                                 .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget is RnD)
                                 .TriggerCondition(data => !data.GameState.TurnHistory.Any<RunStartRecord>(rsr => rsr.InitialTarget is RnD)));
        }
    }
}
