/*
 * Registers a static ability that applies a memory modifier state with value 1.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class ChaosTheoryWunderkind : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));
        }
    }
}
