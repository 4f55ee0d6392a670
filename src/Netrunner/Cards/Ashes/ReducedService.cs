using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
	public class ReducedService : CardRules
	{
		/// <summary>
		/// The rez trigger is optional. Its X is capped at 4 by the XCredits predicate, and the
		/// credits paid become the number of power counters placed.
		/// </summary>
		public override void OnInstantiate()
		{
			// When you rez this card - Spend credits during the rez step to place that many POWER counters on this card (max 4).
			CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnRez).Optional(), data => new Costs() { XCredits = ctx => ctx.CandidateX <= 4 }).IfPaid().Instruction().Effects(data => new PlacePowerCounterEffect(data.X));
			//When the Runner completes a run on a central server - Remove 1 POWER counter from this card.
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => data.GameState.CurrentServer is CentralServer).Instruction().Effects(data => new MoveCounterEffect(1, CounterType.Power, data.SourceCard, null));
			//As an additional cost to run this server, the Runner must pay 2{credit} for each hosted power counter
			AddStaticAbility((CardInstance card) => new AddAdditionalCostState(ExtraCostToRun));
		}

		/// <summary>
		/// Returns null for any other server, so no extra cost is added there.
		/// </summary>
		private AdditionalCost ExtraCostToRun(AddAdditionalCostState.PredicateData pData)
		{
			//IF the server being run is our server:
			AdditionalCost cost = null;
			if (pData.Server == pData.CardSource.Server)
			{
				// Two credits per hosted power counter, for example 3 counters make a 6-credit
				// cost. With zero counters a zero-credit cost is still returned.
				int totalCost = 2 * pData.CardSource.PowerCounters;
				//Add a credit cost = to 2 * our power counters
				cost = new AdditionalCost("As an additional cost to run this server, the Runner must pay 2 credits for each hosted power counter.", SpendingType.Run, Costs.FromCredits(totalCost));
			}
			return cost;
		}
	}
}
