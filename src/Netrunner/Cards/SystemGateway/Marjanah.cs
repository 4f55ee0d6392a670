/*
 * Barrier breaker with a standard encounter pump whose break ability gets cheaper after a
 * successful run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    public class Marjanah : CardRules
    {
        public override void OnInstantiate()
        {
            var icebreakingAbility =
                StandardIcebreakingAbility( 2, 1, Subtype.Barrier );

            // The check compares against the exact ability object returned above, so only that
            // break ability is discounted by 1. The discount applies only when the turn history
            // records a successful run.
            AddStaticAbility(
                card => new ModifyAbilityCostState( pd =>
                    pd.AbilityToModify == icebreakingAbility &&
                    pd.GameState.TurnHistory.SuccessfulRun()
                        ? -1
                        : 0 ) );

            StandardPumpAbility( 1, 1, RulesScope.Encounter );
        }
    }
}
