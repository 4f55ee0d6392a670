/*
 * Card rules that load 14 credits on rez, let the Corporation spend a click to take 2, and trash
 * the card once emptied.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class PrivateContracts : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCredits(EventTrigger.OnRez, 14);

            // At 2 credits per use, the 14 loaded credits run out after seven uses.
            WhenCreditsEmpty_Trash();

            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Take 2{credit} from Private Contracts.")
                .Instruction()
                .Effects((data => new TakeCreditsFromCardEffect(PlayerSide.Corporation, 2, data.SourceCard)));
        }
    }
}
