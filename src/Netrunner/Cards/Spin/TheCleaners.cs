/*
 * While active, adds a damage-modifying state built with no arguments.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class TheCleaners: CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((card) => new ModifyDamageState());
        }
    }
}
