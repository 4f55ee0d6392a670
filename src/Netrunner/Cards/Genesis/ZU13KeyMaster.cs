/*
 * A code gate breaker with an encounter-scoped pump ability and an always-active
 * CloudICEBreakerState built from this card.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
    public class ZU13KeyMaster : CardRules
    {
	    public override void OnInstantiate()
	    {
            AddStaticAbility_AlwaysActive(card => new CloudICEBreakerState(card));
            StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
            StandardPumpAbility(1, 1, RulesScope.Encounter);
	    }
    }
}
