/*
 * Sentry breaker with a standard encounter pump, plus a static ability that can lower this card's
 * own cost.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Icebreaker
    public class Carmen : CardRules
    {
        public override void OnInstantiate()
        {
            // The modifier counts only when the card being costed is this card. It takes 2 off the
            // cost once the turn history records a successful run, and 0 otherwise.
            AddStaticAbility_AlwaysActive(
                card => new ModifyCardCostState( pd =>
                    pd.CardSource == pd.CardToModify &&
                    pd.GameState.TurnHistory.SuccessfulRun()
                        ? -2
                        : 0 ) );

            StandardIcebreakingAbility( 1, 1, Subtype.Sentry );

            StandardPumpAbility( 2, 3, RulesScope.Encounter );
        }
    }
}
