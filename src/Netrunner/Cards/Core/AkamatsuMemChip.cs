/*
 * Adds a static ability that applies a memory modifier of 1.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AkamatsuMemChip : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));
        }
    }
}
