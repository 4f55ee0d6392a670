/*
 * Plays as a run on HQ. When a run on HQ succeeds, the breach is replaced by an ability that
 * sabotages 4.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class Chastushka : CardRules
	{
		public override void OnInstantiate()
		{
			CardDefinitionUtilities.Instruction_RunHQ(AddPlayAbility());
			// The current-server check leaves successful runs on other servers with their normal
			// breach.
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun).AbilityCondition(dtData => dtData.GameState.CurrentServer is HQ).Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
		}

		private Ability BreachReplacementGenerator()
		{
			return CreateBreachReplacementTrigger().Instruction_Sabotage(4);
		}
	}
}
