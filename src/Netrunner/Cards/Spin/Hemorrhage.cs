/*
 * Each successful run adds one virus counter to this card; a paid ability spends a click and two
 * virus counters so the Corp picks and trashes one HQ card.
 */
using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Spin
{
    public class Hemorrhage : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Instruction().Effects(data => new MoveCounterEffect(1, CounterType.Virus, null, data.SourceCard));
            Ability corpTrashesFromHQ = AddPaidAbility(new Costs() { Clicks = 1, VirusCounters = 2 }).Description("The Corp trashes 1 card from HQ.");
            // The condition blocks activation while HQ is empty, because the Corp would have no
            // card to pick.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(corpTrashesFromHQ.AbilityCondition(data => data.GameState.HQ.Hand.Count > 0).Instruction(), data => data.GameState.HQ.Hand).Effects(data => new TrashEffect(data.GetTarget()));
        }
    }
}
