/*
 * An optional trigger on a successful run. It fires only while the turn history records no
 * successful run, and it lets the Corp pick one advanceable card and place 1 advancement counter
 * on it.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun;

public class PravdivostConsultingPoliticalSolutions : CardRules
{
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Targets_CorpPicksOneOf(
                AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                    .TriggerCondition(data => !data.GameState.TurnHistory.SuccessfulRun())
                    .Optional().Instruction(),
                data => data.GameState.GetAdvanceableCards()
            ).Effects(
                data => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget())
            );
        }
}
