/*
 * Combines an always-active CloudICEBreakerState with a StandardIcebreakingAbility limited to
 * sentries and a StandardPumpAbility whose boost lasts for the encounter.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
    public class Creeper : CardRules
    {
	    public override void OnInstantiate()
	    {
            AddStaticAbility_AlwaysActive(card => new CloudICEBreakerState(card));
            StandardIcebreakingAbility(2, 1, Subtype.Sentry);
            StandardPumpAbility(1, 1, RulesScope.Encounter);
	    }
    }
}
