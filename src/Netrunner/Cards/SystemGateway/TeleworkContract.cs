/*
 * A resource loaded with 9 credits on install and trashed once empty. Once per turn, a one-click
 * ability takes 3 credits from it, so the credits drop 9, 6, 3, then empty.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6132
    public class TeleworkContract : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCredits(EventTrigger.OnInstall, 9);
            WhenCreditsEmpty_Trash();
            CardDefinitionUtilities.OncePerTurn(AddPaidAbility(Costs.ONE_CLICK).Description("Take 3{credit} from this resource. Use this ability only once per turn.").Instruction()
            .Effects(data => new TakeCreditsFromCardEffect(PlayerSide.Runner, 3, data.SourceCard)));
        }
    }
}
