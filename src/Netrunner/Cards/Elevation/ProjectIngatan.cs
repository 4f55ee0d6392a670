/*
 * Defines a card whose optional Corporation turn-end ability spends one agenda counter to let the
 * Corporation install a card from Archives without paying its costs.
 */
using System;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using System.Linq;

namespace  Netrunner.Cards.Elevation
{
    public class ProjectIngatan : CardRules
    {
        public override void OnInstantiate()
        {
            Dividends( 1 );

            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd)
            .Optional()
                .Instruction_NestedCost(data => 
                    new Costs() { AgendaCounters = 1 } )
                .IfPaid()
            .Instruction()
                .ResolutionTimeActions( IngatanRTA );
        }

        /// <summary>
        /// Every card in the Archives discard is offered, whatever its type, each with
        /// IgnoreAllCosts set, alongside a pass. An empty discard leaves only the pass.
        /// </summary>
        private AvailableAction[] IngatanRTA( AbilityInvocationData data )
        {
            var availableActions = data.GameState.Archives.Discard
                .Select( ci => new AvailableAction()
                {
                    Type = PlayerActionType.InstallCorp,
                    Card1 = ci,
                    IgnoreAllCosts = true
                } )
                .Append( new AvailableAction()
                {
                    Type = PlayerActionType.PassPriority
                } );

            return availableActions.ToArray();
        }
    }
}
