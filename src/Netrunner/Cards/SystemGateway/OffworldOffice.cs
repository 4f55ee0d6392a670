/*
 * Agenda whose only ability gives the Corp 7 credits when scored, with no choice or condition.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Agenda
    public class OffworldOffice : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility( EventTrigger.OnScore )
                .Instruction()
                .Effects( data => new GainCreditsEffect( PlayerSide.Corporation, 7 ) );
        }
    }
}
