/*
 * Sentry breaker whose own strength rises by the count of installed icebreakers, for example +3
 * with three installed, plus a standard encounter pump.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Icebreaker
    public class Echelon : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_ModifyOwnStrength(
                pData => pData.GameState.InstalledIcebreakers().Count );

            StandardIcebreakingAbility( 1, 1, Subtype.Sentry );

            StandardPumpAbility( 3, 2, RulesScope.Encounter );
        }
    }
}
