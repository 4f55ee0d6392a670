/*
 * When a trace succeeds during a run on this card's server, one tag is given. The RunState check
 * keeps traces outside runs from counting.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class ChiLoCityGrid : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnTraceSuccessful)
                .TriggerCondition(data => { return data.GameState.RunState != RunState.None && data.GameState.CurrentServer == data.SourceCard.Server; }).Instruction()
                .Effects(_ => { return new TagsEffect(1); });
        }
    }
}
