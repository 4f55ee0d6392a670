/*
 * Asset loaded with 15 credits on rez. A one-click ability takes 3 at a time, so five uses empty
 * it, and the card is then trashed.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Asset
    public class RegolithMiningLicense : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCredits( EventTrigger.OnRez, 15 );
            WhenCreditsEmpty_Trash();

            AddPaidAbility( Costs.ONE_CLICK ).Description( "Take 3{credit} from this asset." )
                .Instruction().Effects( data =>
                    new TakeCreditsFromCardEffect( PlayerSide.Corporation, 3, data.SourceCard ) );
        }
    }
}
