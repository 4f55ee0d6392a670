/*
 * Registers a code gate breaker: an always-active cloud breaker state, the standard icebreaking
 * ability with arguments 2 and 0, and a pump ability scoped to the encounter.
 */
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.DataAndDestiny
{
    public class GSStrikerM1 : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => new CloudICEBreakerState(card));

            StandardIcebreakingAbility(2, 0, Subtype.CodeGate);

            StandardPumpAbility(2, 3, RulesScope.Encounter);
        }
    }
}
