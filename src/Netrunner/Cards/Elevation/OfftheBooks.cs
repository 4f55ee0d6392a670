/*
 * Defines a card whose optional Corporation turn-end ability spends one agenda counter to search
 * the deck for any card. The found card is revealed and offered as a free install, and it is moved
 * to HQ if not installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using UnityEngine.Networking;

namespace  Netrunner.Cards.Elevation
{
    public class OfftheBooks : CardRules
    {
        public override void OnInstantiate()
        {
            Dividends( 1 );

            // Each later instruction checks SearchedCards.Any(), so an empty search does nothing
            // further. The final move to HQ runs only when the resolution history holds no
            // InstallRecord, which means the Corporation passed on installing.
            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd)
            .Optional()
                .Instruction_NestedCost(data => 
                    new Costs() { AgendaCounters = 1 } )
                .IfPaid()
            .Instruction_SearchDeckForOneCard( ( data, card ) => true )
            .Instruction()
                .InstructionCondition( data => data.SearchedCards.Any() )
                .Effects( data => new RevealEffect( PlayerSide.Corporation, data.SearchedCards.Single() ) )
            .Instruction()
                .InstructionCondition( data => data.SearchedCards.Any() )
                .ResolutionTimeActions( InstallSearchedCard )
            .Instruction()
                .InstructionCondition( data => data.SearchedCards.Any() && data.ResolutionHistory.None<InstallRecord>() )
                .Effects( data => new MoveCardsEffect( data.SearchedCards.Single(), CardInstanceZoneType.HQ, false ) );
        }

        /// <summary>
        /// Offers exactly two actions: install the searched card ignoring all costs, or pass.
        /// Single() depends on the search having produced exactly one card.
        /// </summary>
        private AvailableAction[] InstallSearchedCard( AbilityInvocationData data )
        {
            var availableActions = new List<AvailableAction>()
            {
                new AvailableAction()
                {
                    Type = PlayerActionType.InstallCorp,
                    Card1 = data.SearchedCards.Single(),
                    IgnoreAllCosts = true
                },
                new AvailableAction()
                {
                    Type = PlayerActionType.PassPriority
                }
            };
            return availableActions.ToArray();
        }
    }
}
