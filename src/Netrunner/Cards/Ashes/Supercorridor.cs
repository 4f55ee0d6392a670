/*
 * Gives 2 memory and +1 runner max hand size. At the end of the runner's turn, it optionally gains
 * 2 credits when runner and corp credits are equal; for example, 5 and 5 qualifies, but 5 and 6
 * does not.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Supercorridor : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(2));
            
            AddStaticAbility(card => new MaxHandSizeModifierStateEffect(1, PlayerSide.Runner));

            AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd)
                .TriggerCondition(data => data.GameState.RunnerCredits == data.GameState.CorpCredits)
                .Instruction()
                .Optional()
                .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2));
        }
    }
}
