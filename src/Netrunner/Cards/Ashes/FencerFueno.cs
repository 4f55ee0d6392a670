/*
 * Collects a credit on itself at the start of each runner turn and whenever another card is
 * stolen. Those credits can pay for anything during a successful run. At turn end with three or
 * more credits, the runner must pay one credit or trash it.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class FencerFueno : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin, EventTrigger.OnOtherStolen)
                .AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters).Instruction()
                .Effects(data => new PlaceCreditsOnCardEffect(1, data.SourceCard));
            // The x => true filter lets hosted credits pay for any expenditure, but only for the
            // current run.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Instruction()
                .Effects(data => new StateCreationEffect(new HostedCreditsCanPayForExpenditureState_TypeOnly(x=>true),
                    RulesScope.Run, data.SourceCard));

            // With 3 hosted credits the check passes, and the card is trashed unless 1 credit is
            // paid.
            CardDefinitionUtilities.Instruction_NestedCreditCost(AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd)
                    .TriggerCondition(data => data.SourceCard.Credits >= 3), 1).IfNotPaid().Instruction().Effects(data =>
                    new TrashEffect(data.SourceCard));
        }
    }
}
