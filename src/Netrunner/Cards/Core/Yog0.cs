using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    internal class Yog0 : CardRules
    {
        public override void OnInstantiate()
        {
            // Breaks code gates only. Unlike Gordian Blade, it adds no pump ability.
            StandardIcebreakingAbility(0, 1, new[] {Subtype.CodeGate});
        }
    }
}
