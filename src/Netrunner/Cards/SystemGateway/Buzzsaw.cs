/*
 * Breaks code gate subroutines through the standard breaking helper and gains strength through a
 * pump that lasts for the encounter.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Icebreaker
    public class Buzzsaw : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility( 1, 2, Subtype.CodeGate );

            StandardPumpAbility( 3, 1, RulesScope.Encounter );
        }
    }
}
