/*
 * Corp event, playable while the Runner is tagged, that puts X advancement counters on one
 * advanceable card the Corporation picks.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Psychographics : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.IsRunnerTagged());
            // X may not exceed the Runner's current tags, so 2 tags allow X of at most 2.
            XCostFunc = ctx => ctx.CandidateX <= ctx.GameState.Tags;
            AddPlayAbility().Instruction().Targets_CorpPicksOneOf(data => data.GameState.GetAdvanceableCards())
                .Effects(data => new MoveCounterEffect(data.X, CounterType.Advancement, null, data.GetTarget()));
        }
    }
}
