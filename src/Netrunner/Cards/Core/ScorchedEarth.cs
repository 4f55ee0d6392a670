/*
 * Corp event playable only while the Runner is tagged. It deals 4 meat damage.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ScorchedEarth : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.IsRunnerTagged());
            AddPlayAbility().Instruction().Effects(data => new DamageEffect(4, DamageType.Meat));
        }
    }
}
