/*
 * Defines a card that holds 6 credits from rez and gives 2 to the Corporation at each turn start.
 * When it is empty it trashes itself and grants 2 clicks.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using UnityEngine.Networking;

namespace  Netrunner.Cards.Asa_Group
{
    public class OttoCampaign : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            LoadCredits(EventTrigger.OnRez, 6);
            WhenCreditsEmpty()
            .Instruction()
            .Effects( data => new RulesEffect[]
                { new TrashEffect(data.SourceCard), new GainClicksEffect(PlayerSide.Corporation,2)} );

            // At 2 credits per turn start, the 6 credits run out on the third turn start, which
            // fires the empty trigger.
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .AutoTrigger( AutoTriggerStep.GainCredits )
            .Instruction()
                .Effects( data => new TakeCreditsFromCardEffect( PlayerSide.Corporation, 2, 
                    data.SourceCard ) );
        }
    }
}
