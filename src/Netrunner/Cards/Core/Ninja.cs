/*
 * Registers the shared icebreaking ability for Sentry ice and a pump ability with encounter scope.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    internal class Ninja : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, new[] {Subtype.Sentry});
            StandardPumpAbility(3, 5, RulesScope.Encounter);
        }
    }
}
