/*
 * When scored, gives the Corp 3 clicks and creates a state that forbids scoring agendas for the
 * rest of the current turn.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Agenda
    public class LuminalTransubstantiation : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility( EventTrigger.OnScore )
                .Instruction()
                .Effects( data => new RulesEffect[]
                {
                    new GainClicksEffect( PlayerSide.Corporation, 3 ),
                    new StateCreationEffect( new CannotScoreAgendasState(), RulesScope.Turn )
                } );
        }
    }
}
