/*
 * Corp event playable only if the last turn's history records a run. It deals 1 net damage.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Core
{
    public class NeuralEMP : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.LastTurnHistory.Run());
            AddPlayAbility().Instruction().Effects(data => new DamageEffect(1, DamageType.Net));
        }
    }
}
