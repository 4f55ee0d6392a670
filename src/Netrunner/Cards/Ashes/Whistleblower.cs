/*
 * Card rules that, after a successful run, let the Runner trash this card to name an agenda title,
 * then register a run-scoped, fire-once delayed trigger that steals an accessed card with that
 * title.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
	public class Whistleblower : CardRules
	{
		public override void OnInstantiate()
		{
			// The delayed condition reads the named title twice, from the creation data's decision
			// responses and from the trigger data's own, and also requires that the turn history
			// holds no access record with that title newer than the run's timestamp.
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Optional()
				.Instruction_NestedCost(data => Costs.TRASH)
				.IfPaid().Instruction().Choice("WhistleblowerChoice", data => new SelectCardNameRequest()
				                                                              {DecidingPlayer = PlayerSide.Runner, CardTypeRestriction = CardType.Agenda})
				.Instruction().RegisterDelayedTrigger(RulesScope.Run,
				                                      () => CreateDelayedTrigger(EventTrigger.OnOtherAccessed, TriggerPersistence.FireOnce)
				                                            .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Title ==
				                                                                      (data.SourceAbility.DelayedTriggerCreationData.DecisionResponses[
					                                                                       "WhistleblowerChoice"] as SelectCardNameResponse).Name
				                                                                      && data.GameState.TurnHistory.None<CardAccessedRecord>(car =>
					                                                                      car.Timestamp > data.TriggerParameters.SubjectRun.Timestamp
					                                                                      && car.CardAccessed.Info.Title == (data.DecisionResponses["WhistleblowerChoice"] as SelectCardNameResponse).Name))
				                                            .Effects(data => MoveCardsEffect.CreateSteal(data.TriggerParameters.SubjectCard)));
		}
	}
}
