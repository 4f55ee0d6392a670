/*
 * Barrier breaker with an encounter-long pump. A static bonus raises only its own strength by the
 * number of Fracter cards in the heap, so two Fracters give +2.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.Elevation
{
    public class RisingTide : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.Barrier);
            StandardPumpAbility(1, 1, RulesScope.Encounter);
            AddStaticAbility(card => new ModifyCardStrengthState(pData =>
                pData.CardSource != pData.CardToModify
                ? 0
                : pData.GameState.Heap.Count(c => c.GetFinalSubtypes().Contains(Subtype.Fracter))));
        }
    }
}
