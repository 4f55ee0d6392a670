/*
 * Agenda that gives the Runner 1 tag both when the Corp scores it and when the Runner steals it.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Agenda
    public class TomorrowsHeadline : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility( EventTrigger.OnScore, EventTrigger.OnStolen )
                .Instruction()
                .Effects( data => new TagsEffect( 1 ) );
        }
    }
}
