/*
 * The encounter trigger is optional and carries a nested 1-credit cost. Only when that cost is
 * paid does the Corp pick an advanceable card to receive one advancement counter. A trace-2
 * subroutine gives a tag on success.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class MatrixAnalyzer : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounter).Optional().Instruction_NestedCreditCost(1).IfPaid().Instruction().Targets_CorpPicksOneOf(data => data.GameState.GetAdvanceableCards())
                .Effects(data => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget()));
            AddSubroutineAbility("Trace(2) – If successful, give the Runner 1 tag.").Instruction_Trace(2, data => new TagsEffect(1));
        }
    }
}
