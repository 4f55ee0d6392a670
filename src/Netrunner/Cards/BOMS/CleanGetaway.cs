/*
 * Defines an event that runs any server and gives the Runner 6 credits when that run succeeds. The
 * TriggerCondition ignores successful runs started by other cards.
 */
using UnityEngine;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine.Networking;

namespace Netrunner.Cards.BOMS
{
    public class CleanGetaway : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunAnyServer( AddPlayAbility() );

            CardDefinitionUtilities.TriggerCondition_RunIsFromThisCard( AddTriggeredAbility( EventTrigger.OnSuccessfulRun ) )            
                .Instruction()
                .Effects( dtData => new GainCreditsEffect( PlayerSide.Runner, 6 ) );
        }
    }
}
