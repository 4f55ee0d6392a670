/*
 * A code gate icebreaker with one standard breaking ability and one standard pump ability whose
 * boost lasts for the encounter.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    class ForceofNature : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(2, 2, Subtype.CodeGate);

            StandardPumpAbility(1, 1, RulesScope.Encounter);
        }
    }
}
