/*
 * Card rules that gain one hosted credit at Runner turn start and whenever another card is stolen,
 * let those credits pay only for installing non-connection cards, and at Runner turn end, with 3
 * or more hosted, make the Runner trash a card from the rig.
 */
using Netrunner.Engine;
using UnityEngine;

namespace Netrunner.Cards.Ashes
{
	public class PaladinPoemu : CardRules
	{
		public override void OnInstantiate()
		{
			AddStaticAbility(card =>
			             {
				             return new HostedCreditsCanPayForExpenditureState_Card(pData =>
				             {
					             return pData.SpendingType == SpendingType.Install && !pData.CardToPayFor.GetFinalSubtypes().Contains(Subtype.Connection);
				             });
				             });
				             
			AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin, EventTrigger.OnOtherStolen)
				.AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters)
				.Instruction()
				.Effects(data => new PlaceCreditsOnCardEffect(1, data.SourceCard));
			
			AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd)
				.TriggerCondition(data => data.SourceCard.Credits >= 3)
				.Instruction()
				.Targets_RunnerPicksOneOf(data => data.GameState.Rig)
				.Effects(data => new TrashEffect(data.GetTarget()));

		}
	}
}
