/*
 * Runs any server. On success the Runner selects as many modes as ice were passed since the run
 * started: gain 4 credits, search the stack for a program and install it, or charge an installed
 * card. The two helpers filter the search and offer the install.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class IntotheDepths : CardRules
	{
		public override void OnInstantiate()
		{
			CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility());
			// The count uses the latest run-start record in turn history; e.g. passing 2 ice
			// allows 2 selections, and passing none allows 0.
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Instruction().Modes().SelectionCount(data => data.GameState.TurnHistory.CountWhere<IcePassedRecord>(r => r.Timestamp > data.GameState.TurnHistory.OfType<RunStartRecord>().Last().Timestamp)).Mode("Gain 4{credit}.").Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 4)).Mode("Search your stack for a program. Install it.").Instruction_SearchDeckForOneCard(GetLegalIntotheDepthsInstalls).Instruction().ResolutionTimeActions(IntotheDepthsRTA).Mode("Charge 1 of your installed cards.").Instruction_ChargeUp();
		}

		private AvailableAction[] IntotheDepthsRTA(AbilityInvocationData data)
		{
			// SearchedCards holds at most one card here; if the search found nothing, no install
			// is offered.
			var c = data.SearchedCards.SingleOrDefault();
			if (c != null)
				return new AvailableAction[] { new AvailableAction { Type = PlayerActionType.InstallRunner, Card1 = c } };
			return Array.Empty<AvailableAction>();
		}

		private bool GetLegalIntotheDepthsInstalls(AbilityInvocationData data, CardInstance card)
		{
			if(card.Info.Type != CardType.Program)
				return false;
			// A program is offered only if the legal-action check accepts installing it under this
			// executing ability.
			return LegalActions.ProcessProposedAction(PlayerSide.Runner, new AvailableAction { Type = PlayerActionType.InstallRunner, Card1 = card, AbilityActivationSource = data.TimingEngine.GetExecutingAbilityActivation() }, data.GameState).Any();
		}
	}
}
