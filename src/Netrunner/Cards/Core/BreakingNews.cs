/*
 * Adds two tags on score. At the end of either side's turn it removes two tags, but only while the
 * turn history holds a score record for this card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class BreakingNews : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(_ => { return new TagsEffect(2); });
            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd, EventTrigger.OnRunnerTurnEnd).AbilityCondition(data =>
                    { return data.GameState.TurnHistory.Any<AgendaScoredRecord>(sr => sr.CardInScorePile == data.SourceCard); })
                .Instruction().Effects(_ => { return new RemoveTagEffect(2); });
        }
    }
}
