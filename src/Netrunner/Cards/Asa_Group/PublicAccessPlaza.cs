/*
 * Defines a card that gives the Corporation 1 credit at each turn start. It gives the Runner 1 tag
 * when trashed, through an ability wrapped by CardDefinitionUtilities.Threat with a value of 2.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using UnityEngine.Networking;

namespace  Netrunner.Cards.Asa_Group
{
    public class PublicAccessPlaza : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            AddTriggeredAbility( EventTrigger.OnCorpTurnBegin )
                .AutoTrigger( AutoTriggerStep.GainCredits )
                .Instruction()
                .Effects( _ => new GainCreditsEffect(PlayerSide.Corporation, 1));

            // The TriggerCondition limits the tag to trashes made by the Runner side. A trash by
            // the Corporation gives nothing.
            CardDefinitionUtilities.Threat( AddTriggeredAbility( EventTrigger.OnTrashed ), 2)
                .TriggerCondition( data => 
                                    data.TriggerParameters.IsTrashBySide( PlayerSide.Runner ) )
                .Instruction()
                .Effects( data => 
                    new TagsEffect( 1 ) );
        }
    }
}
