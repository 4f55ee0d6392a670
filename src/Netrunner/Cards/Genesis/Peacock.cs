/*
 * A code gate icebreaker with one standard breaking ability and one standard pump ability whose
 * boost lasts for the current encounter.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    class Peacock : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(2, 1, Subtype.CodeGate);

            StandardPumpAbility(2, 3, RulesScope.Encounter);
        }
    }
}
