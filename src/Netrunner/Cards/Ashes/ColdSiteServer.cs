/*
 * Card rules where the Corp spends a click to add one power counter to this card, each hosted
 * counter makes runs on its server cost the Runner an extra click and credit, and all counters are
 * moved off at Corp turn start.
 */
using Netrunner.Engine;
using UnityEngine;

namespace Netrunner.Cards.Ashes
{
	public class ColdSiteServer : CardRules
	{
		public override void OnInstantiate()
		{
			AddPaidAbility(Costs.ONE_CLICK)
				.Instruction_PlaceCountersOnThis(CounterType.Power, 1);
			
			AddStaticAbility(card =>
			                 {
				                 return new AddAdditionalCostState(ExtraCostToRun);
				                 });
				                 
			AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
				.AutoTrigger(AutoTriggerStep.RemoveCounters)
				.Instruction()
				.Effects(data => new MoveCounterEffect(data.SourceCard.PowerCounters, CounterType.Power, data.SourceCard, null));
		}

		/// <summary>
		/// Returns null for runs on any other server; with 3 power counters a run here adds 3
		/// clicks and 3 credits, read from the counters when the predicate runs.
		/// </summary>
		AdditionalCost ExtraCostToRun(AddAdditionalCostState.PredicateData pData)
		{
			AdditionalCost ac = null;
			if (pData.Server == pData.CardSource.Server)
			{
				ac = new AdditionalCost(
					"As an additional cost to run this server, the Runner must spend {click} and 1{credit} for each hosted power counter.",
					SpendingType.Run, new Costs()
					                  {
						                  Clicks = pData.CardSource.PowerCounters,
						                  Credits = pData.CardSource.PowerCounters
					                  });
			}

			return ac;
		}
	}
}
