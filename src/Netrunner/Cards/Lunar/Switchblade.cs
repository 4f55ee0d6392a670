/*
 * Sentry icebreaking plus a pump lasting the encounter, both payable only with credits from cards
 * whose final subtypes include stealth.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class Switchblade : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 0, Subtype.Sentry)
                .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth));
            
            StandardPumpAbility(1, 7, RulesScope.Encounter)
                .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth));
        }
    }
}
