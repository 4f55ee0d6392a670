/*
 * Registers the shared icebreaking ability for Sentry ice and a pump ability with run scope.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    internal class Pipeline : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, new[] {Subtype.Sentry});
            StandardPumpAbility(2, 1, RulesScope.Run);
        }
    }
}
