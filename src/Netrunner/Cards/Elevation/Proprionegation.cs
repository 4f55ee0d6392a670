/*
 * Defines an agenda that gains an agenda counter when scored. Its paid ability spends one counter
 * to move the Runner to the outermost position of Archives.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;
using UnityEngine.Networking;

namespace  Netrunner.Cards.Elevation
{
    public class Proprionegation : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction_PlaceCountersOnThis( CounterType.Agenda, 1 );

            var modeI = AddPaidAbility( new Costs() { AgendaCounters = 1 } )
                .Description( "The Runner moves to the outermost position of Archives." );

            // The AbilityCondition permits use only while RunState is not None, meaning a run is
            // in progress.
            modeI
                .AbilityCondition( data => data.GameState.RunState != RunState.None )
                .Instruction()
                .Effects( data => new MoveToOutermostPositionOfServerEffect( data.GameState.Archives ) );
        }
    }
}
