/*
 * Defines two icebreakers that differ only in the ice subtype they break. Each gets an
 * always-active CloudICEBreakerState, a standard break ability for Barrier or Sentry, and a pump
 * ability that lasts for the current encounter.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.DataAndDestiny
{
    public class GSShermanM3 : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => new CloudICEBreakerState(card));

            StandardIcebreakingAbility(2, 0, Subtype.Barrier);
            StandardPumpAbility(2, 3, RulesScope.Encounter);
        }
    }

    public class GSShrikeM2 : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive(card => new CloudICEBreakerState(card));

            StandardIcebreakingAbility(2, 0, Subtype.Sentry);
            StandardPumpAbility(2, 3, RulesScope.Encounter);
        }
    }
}
