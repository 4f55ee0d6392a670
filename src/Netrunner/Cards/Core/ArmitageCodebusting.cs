/*
 * Loads 12 credits onto the card when it is installed and trashes it once they are gone. A click
 * ability takes 2 of those credits for the Runner.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ArmitageCodebusting : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCredits(EventTrigger.OnInstall,12);
            WhenCreditsEmpty_Trash();
            AddPaidAbility(Costs.ONE_CLICK).Description("Take 2{credit} from Armitage Codebusting.").Instruction().Effects(data=>new TakeCreditsFromCardEffect(PlayerSide.Runner,2,data.SourceCard));
        }
    }
}
