using Netrunner.Engine;
 
namespace Netrunner.Cards.Lunar
{
    public class GhostRunner : CardRules
    {
        public override void OnInstantiate()
        {
            // Starts with 3 hosted credits; once they are spent down to zero,
            // WhenCreditsEmpty_Trash trashes the card.
            LoadCredits(EventTrigger.OnInstall, 3);
            WhenCreditsEmpty_Trash();

            // "You may spend hosted credits as though they were in your credit pool."
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(
                predicateData => true // assume hosted credits can always pay for costs like these
            ));
        }
    }
}
