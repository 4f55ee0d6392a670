/*
 * Barrier breaker built from the standard breaking and pump helpers, with pumps lasting for the
 * encounter.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    public class Cleaver : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility( 1, 2, Subtype.Barrier );

            StandardPumpAbility( 2, 1, RulesScope.Encounter );
        }
    }
}
