/*
 * Corp event playable only after a successful run last turn. It starts a trace of 3 whose effect
 * gives 1 tag.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class SEASource : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.LastTurnHistory.SuccessfulRun());
            AddPlayAbility().Instruction_Trace(3, data => new TagsEffect(1));
        }
    }
}
