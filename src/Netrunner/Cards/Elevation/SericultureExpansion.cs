/*
 * Defines a card whose optional Corporation turn-end ability spends one agenda counter to put 2
 * advancement counters on an installed Corporation card the Corporation picks.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;

namespace  Netrunner.Cards.Elevation
{
    public class SericultureExpansion : CardRules
    {
        public override void OnInstantiate() 
        {
            Dividends( 1 );

            // MoveCounterEffect gets a null source and the picked target as destination, so the
            // count of 2 is fixed and does not depend on another card's counters.
            this.AddTriggeredAbility(EventTrigger.OnCorpTurnEnd)
                .Optional()
                    .Instruction_NestedCost(data => 
                        new Costs() { AgendaCounters = 1 } )
                    .IfPaid()
                .Instruction()
                .Targets_CorpPicksOneOf( data => data.GameState.GetInstalledCorpCards() )
                .Effects( data => new MoveCounterEffect( 2, CounterType.Advancement, 
                                                         null, data.GetTarget() ) );
        }
    }
}
