/*
 * Registers the shared icebreaking ability for Barrier ice and a pump ability with encounter
 * scope.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    internal class Corroder : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, new[] {Subtype.Barrier});
            StandardPumpAbility(1, 1, RulesScope.Encounter);
        }
    }
}
