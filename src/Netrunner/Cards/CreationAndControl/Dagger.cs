/*
 * Defines a Sentry-breaking icebreaker with a standard break ability. Its pump ability lasts for
 * the encounter and accepts credits only from cards whose final subtypes include Stealth.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
using System;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class Dagger : CardRules
        {
            public override void OnInstantiate()
            {
                StandardIcebreakingAbility(1, 1, Subtype.Sentry);
                StandardPumpAbility(1, 5, RulesScope.Encounter)
                    .CreditSourceRestriction((card) => card.GetFinalSubtypes().Contains(Subtype.Stealth));
            }
        }
    }
}
