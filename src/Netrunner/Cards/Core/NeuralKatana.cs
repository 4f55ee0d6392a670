/*
 * A single net damage subroutine dealing 3, built with the shared damage helper.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class NeuralKatana : CardRules
    {
        public override void OnInstantiate()
        {
            Subroutine_Damage(3, DamageType.Net, true);
        }
    }
}
