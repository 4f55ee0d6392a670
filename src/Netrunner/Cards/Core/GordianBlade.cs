/*
 * Registers the shared icebreaking ability for Code Gate ice and a pump ability with run scope.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    internal class GordianBlade : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, new[] {Subtype.CodeGate});
            StandardPumpAbility(1, 1, RulesScope.Run);
        }
    }
}
