/*
 * Runs any server and replaces the breach with access to one installed Corp card in the root of a
 * different server. Agendas can't be stolen or trashed during that access.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class PinholeThreading : CardRules
	{
		public override void OnInstantiate()
		{
			CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility());
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
		}

		private Ability BreachReplacementGenerator()
		{
			// Only cards in a server's root qualify, and cards in the server being run are
			// excluded.
			return CreateBreachReplacementTrigger().Instruction().Targets_RunnerPicksOneOf(data => data.GameState.GetInstalledCorpCards().Where(c => c.Server != data.GameState.CurrentServer && c.Server.Root.Contains(c))).Effects(AccessCardWithRestrictions);
		}

		private RulesEffect[] AccessCardWithRestrictions(AbilityInvocationData data)
		{
			var access = new BeginAccessEffect(data.GetTarget());
			// Both states last for the run but bite only while the current access comes from this
			// ability, so later accesses in the run are unaffected.
			var preventSteal = new CannotStealState(pData => IsSourceOfCurrentAccess(pData.AbilityActivationSource) && pData.CardToSteal.Info.Type == CardType.Agenda);
			var preventTrash = new CannotTrashState(pData => IsSourceOfCurrentAccess(pData.AbilityActivationSource) && pData.CardToTrash.Info.Type == CardType.Agenda);
			var sce = new StateCreationEffect(preventSteal, RulesScope.Run, null);
			var sce2 = new StateCreationEffect(preventTrash, RulesScope.Run, null);
			return new RulesEffect[] { access, sce, sce2 };
		}

		internal static bool IsSourceOfCurrentAccess(AbilityActivation aa)
		{
			// Compares by reference; with no access in progress the null-conditional chain gives
			// null, so the result is false.
			return ReferenceEquals(aa, aa.Data.TimingEngine.GetCurrentAccessStructure()?.SourceEffect?.AbilitySource);
		}
	}
}
