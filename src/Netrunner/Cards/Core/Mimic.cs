/*
 * Registers only the shared icebreaking ability for Sentry ice, with no pump ability.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    internal class Mimic : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, new[] {Subtype.Sentry});
        }
    }
}
