/*
 * Agenda that raises the Corp's maximum hand size by 2 through a static ability and, when scored,
 * lets the Corp choose to draw 2 cards.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Agenda
    public class SuperconductingHub : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility( card => new MaxHandSizeModifierStateEffect( 2, PlayerSide.Corporation ) );

            AddTriggeredAbility( EventTrigger.OnScore )
                .Optional()
                .Instruction()
                .Effects( data => new DrawCardsEffect( PlayerSide.Corporation, 2 ) );
        }
    }
}
