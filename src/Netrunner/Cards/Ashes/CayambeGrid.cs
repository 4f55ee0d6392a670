/*
 * Card rules that, at each Corp turn start, let the Corp add one advancement counter to an ice in
 * this card's server, and make the Runner pay or end the run on approaching that server.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class CayambeGrid : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
				.AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters)
				.Instruction()
				.Targets_CorpPicksOneOf(data => data.SourceCard.Server.Ice)
				.Effects(data => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget()));
			
			// The Runner pays 2 credits per ice in the current server holding any advancement
			// tokens; with three ice, two of them advanced, the cost is 4 credits.
			AddTriggeredAbility(EventTrigger.OnServerApproached)
				.TriggerCondition(data => data.GameState.CurrentServer == data.SourceCard.Server)
				.Instruction_NestedCost(PlayerSide.Runner, data => Costs.FromCredits(2*data.GameState.CurrentServer.Ice.Count(ci => ci.AdvancementTokens > 0)))
				.IfNotPaid()
				.Instruction_EndTheRun();
		}
	}
}
