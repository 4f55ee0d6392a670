/*
 * Registers the shared icebreaking ability for Barrier ice and a pump ability with encounter
 * scope.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    internal class Aurora : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(2, 1, new[] {Subtype.Barrier});
            StandardPumpAbility(2, 3, RulesScope.Encounter);
        }
    }
}
