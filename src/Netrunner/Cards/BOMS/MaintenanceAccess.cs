/*
 * Defines a double event that runs Archives. When a server is approached while Archives is still
 * the run's target, it switches the run's target to HQ.
 */
using UnityEngine;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine.Networking;

namespace  Netrunner.Cards.BOMS
{
    public class MaintenanceAccess : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            CardDefinitionUtilities.Instruction_RunArchives( AddPlayAbility() )
                .LinkedTriggeredAbility( EventTrigger.OnServerApproached )
                .TriggerCondition( data => data.TriggerParameters.SubjectRun.CurrentTarget is Archives )
                .Instruction()
                .Effects( data => new ChangeRunTargetEffect( data.GameState.HQ ) );
        }
    }
}
