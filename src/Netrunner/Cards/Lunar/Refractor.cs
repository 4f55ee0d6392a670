/*
 * Breaks code gates, and adds a pump whose boost lasts for the encounter and may only be paid with
 * credits from stealth cards.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class Refractor : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
            StandardPumpAbility(1, 3, RulesScope.Encounter)
                .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth));
        }
    }
}
