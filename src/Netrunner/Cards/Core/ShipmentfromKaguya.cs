/*
 * Corp event that places one advancement counter on each of one or two advanceable cards the
 * Corporation picks.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ShipmentfromKaguya : CardRules
    {
        public override void OnInstantiate()
        {
            // The effect list is built to match the target count: one target gives one counter
            // effect and two give two. Min 1 and Max 2 make those the only cases.
            AddPlayAbility().Instruction()
                .Targets(data => new TargetDefinition
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 1,
                    Max = 2,
                    ValidTargets = data.GameState.GetAdvanceableCards()
                })
                .Effects(data => data.GetTargetList().Count == 1
                    ? new RulesEffect[] { new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTargetList()[0]) }
                    : new RulesEffect[] { new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTargetList()[0]),
                        new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTargetList()[1])
                    });
        }
    }
}
