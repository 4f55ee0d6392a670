/*
 * Defines a card that gains one power counter at each Corporation turn end. When another card is
 * scored or stolen, it may spend up to two of those counters to deal net damage.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine.Networking;

namespace  Netrunner.Cards.Asa_Group
{
    public class PhatGioanBaotixita : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd)
                .Instruction_PlaceCountersOnThis( CounterType.Power, 1 );
            // The chosen number N is capped at min(2, power counters) and moved off with a null
            // destination, and the damage dealt is N+1. Choosing 0 still deals 1, and with 3
            // counters, choosing 2 deals 3.
            AddTriggeredAbility(EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen)
                .Optional()
                .Instruction()
                .Choice( data => new NumericDecisionRequest() 
                    { Minimum = 0, Maximum = Math.Min(2, data.SourceCard.PowerCounters), 
                      DecidingPlayer = PlayerSide.Corporation } )
                .Effects( data => new MoveCounterEffect( 
                    data.GetNumericChoice(), CounterType.Power, data.SourceCard, null ) )
                .Instruction()
                .Effects( data => new DamageEffect( data.GetNumericChoice()+1, DamageType.Net ) );
        }

    }
}
