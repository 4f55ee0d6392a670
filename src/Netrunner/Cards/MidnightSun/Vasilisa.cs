/*
 * On encounter, once 1 credit is paid, the Corporation picks an installed card that can be
 * advanced and puts one advancement counter on it. Its subroutine gives the Runner a tag.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Vasilisa : CardRules
    {
        public override void OnInstantiate()
        {
            var instr = CardDefinitionUtilities.Instruction_NestedCreditCost(AddTriggeredAbility(EventTrigger.OnEncounter), 1).IfPaid().Instruction();
            // Only cards whose final state allows advancement are offered as targets.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(instr, data => data.GameState.GetInstalledCorpCards().Where(c => c.GetFinalCanBeAdvanced()).ToList()).Effects((data) =>
                    new MoveCounterEffect(1, CounterType.Advancement, null,
                    data.GetTarget()));
            AddSubroutineAbility("Give the Runner 1 tag.").Instruction().Effects(data => new TagsEffect(1));
        }
    }
}
