/*
 * Builds up one credit at the start of each runner turn and whenever another card is stolen, and
 * those credits can pay only for playing events. Once three or more have built up, the runner ends
 * each turn by choosing a cost.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class MysticMaemi : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData =>
                pData.SpendingType == SpendingType.Play && pData.CardToPayFor.Info.Type == CardType.Event));
            // Both triggers share the automatic step where credits and counters are accumulated.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin, EventTrigger.OnOtherStolen).AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters).Instruction()
                .Effects(data => new PlaceCreditsOnCardEffect(1, data.SourceCard));
            // With 3 or more hosted credits the runner must choose: one random grip card is
            // trashed, or this resource is.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd).TriggerCondition(data => data.SourceCard.Credits >= 3).Instruction()
                .Options().Option("Trash 1 card from your grip at random")
                .Instruction().Effects(data => new TrashEffect(data.GameState.GetRandomCardsFromGripUnmodified(1), false))
                .Option("Trash this resource").Instruction().Effects(data => new TrashEffect(data.SourceCard));
        }
    }
}
