/*
 * Holds at most 1 recurring credit, which can pay for an expenditure only while a run is in
 * progress, meaning RunState is not None.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class NetCelebrity : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 1;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.GameState.RunState != RunState.None));
        }
    }
}
