/*
 * Registers the shared icebreaking ability for Barrier ice and a pump ability with run scope.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    internal class BatteringRam : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(2, 2, new[] {Subtype.Barrier});
            StandardPumpAbility(1, 1, RulesScope.Run);
        }
    }
}
