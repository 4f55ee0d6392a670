/*
 * Card rules that gain one hosted credit at Runner turn start and whenever another card is stolen,
 * let those credits pay for using programs only during a run, and at Runner turn end, with 3 or
 * more hosted, let the Runner take 1 tag to keep the card or else trash it.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class TricksterTaka : CardRules
	{
		public override void OnInstantiate()
		{
			AddStaticAbility(card =>
			                 {
				                 return new HostedCreditsCanPayForExpenditureState_Card(pData =>
				                 {
					                 return pData.SpendingType == SpendingType.Use 
					                        && pData.CardToPayFor.Info.Type == CardType.Program
					                        && pData.GameState.RunState != RunState.None;
				                 });
				                 });
				                 
			AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin, EventTrigger.OnOtherStolen)
				.AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters)
				.Instruction()
				.Effects(data => new PlaceCreditsOnCardEffect(1, data.SourceCard));
			
			// Hosted credits are counted when the trigger condition is checked; with 2 or fewer
			// hosted, nothing happens at turn end.
			AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd)
				.TriggerCondition(data => data.SourceCard.Credits >= 3)
				.Instruction_NestedEffectCost(new Costs.EffectCost(){EffectsFunc = (data, cards) => new List<RulesEffect>()
				                                                                   {
					                                                                   new TagsEffect(1)
				                                                                   }}).IfNotPaid().Instruction()
				.Effects(data => new TrashEffect(data.SourceCard));

		}
	}
}
