/*
 * Loads 16 credits on install and pays out 4 per click. It trashes itself when empty: four uses
 * take it 16→12→8→4→0 and trigger the trash.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class LiberatedAccount : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCredits(EventTrigger.OnInstall, 16);
            WhenCreditsEmpty_Trash();

            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Take 4{credit} from Liberated Account")
                .Instruction()
                .Effects(
                    data => new TakeCreditsFromCardEffect(
                        PlayerSide.Runner,
                        4,
                        data.SourceCard
                    )
                );
        }
    }
}
