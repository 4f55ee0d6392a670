/*
 * Code Gate breaker whose pump ability, kept in pumpAbility, costs 2 less while any card with the
 * Run subtype is in the event/operation play zone. Every other ability is left unmodified.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.Elevation
{
    public class SangKancil : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
            var pumpAbility = StandardPumpAbility(3, 2, RulesScope.Encounter);

            AddStaticAbility(card => new ModifyAbilityCostState(pd => 
                pd.AbilityToModify != pumpAbility || !pd.GameState.AllCardInstances.Any(c => c.Zone == CardInstanceZoneType.EventOpPlayZone && c.GetFinalSubtypes().Contains(Subtype.Run))
                ? 0 : -2));
        }
    }
}
