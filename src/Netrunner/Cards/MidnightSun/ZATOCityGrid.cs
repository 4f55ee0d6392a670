/*
 * Installs only in a remote server or with no server. It grants ice in its server an optional
 * encounter ability: trash this card, then the Corp picks one subroutine of the source card to
 * resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class ZATOCityGrid : CardRules
	{
		public override bool CanInstall(Server target)
		{
			return target is RemoteServer || target == null;
		}

		public override void OnInstantiate()
		{
			// The subroutine choice is skipped when the source card has no subroutines.
			Ability pa = CreateIndependentTriggeredAbility(EventTrigger.OnEncounter).Optional().Instruction_NestedCost(data => Costs.TRASH).IfPaid().Instruction().InstructionCondition(data => data.SourceCard.GetFinalSubroutines().Any()).Choice(data => new Protocol.SelectSubroutinesRequest { DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, Cards = new List<int>() { data.SourceCard.InstanceID }, OptionsPerCard = new List<List<int>>() { Enumerable.Range(0, data.SourceCard.GetFinalSubroutines().Count).ToList() } }).Effects(data =>
				{
					// Minimum and Maximum of 1 give exactly one index, e.g. 0 to 2 for a card with
					// three subroutines.
					int chosenIndex = (data.GetTypedDecision<Netrunner.Protocol.SelectSubroutinesResponse>().ChosenIndices).Single();
					return new ResolveSubroutineEffect(data.SourceCard.GetFinalSubroutines()[chosenIndex], data.SourceCard.NewVersion);
				});

			// Candidates qualify when they are among the ice of the target's server.
			AddStaticAbility(card => new GrantAbilityRulesState(pa, card, pd => pd.Target.Server.Ice.Contains(pd.Candidate)));
		}
	}
}
