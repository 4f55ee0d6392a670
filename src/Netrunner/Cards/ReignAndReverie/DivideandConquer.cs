/*
 * The play ability runs Archives. A successful Archives run spawns a run-scoped delayed trigger
 * that breaches HQ and then R&D once the Archives breach ends.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.ReignAndReverie
{
	public class DivideandConquer : CardRules
	{
		public override void OnInstantiate()
		{
			//Run Archives.
			CardDefinitionUtilities.Instruction_RunArchives(AddPlayAbility());
			//If you run Archives successfully - After breaching Archives, breach HQ and R&D.
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun).AbilityCondition(dtData => dtData.GameState.CurrentServer is Archives).Instruction().Effects(data => new SpawnDelayedTriggerEffect(RulesScope.Run, data, CreateDivideandConquerDelayedTrigger));
		}

		/// <summary>
		/// FireOnce plus the Archives check on SubjectServer keep the HQ and R&amp;D breaches it
		/// starts from retriggering it.
		/// </summary>
		private Ability CreateDivideandConquerDelayedTrigger()
		{
			return CreateDelayedTrigger(EventTrigger.OnBreachEnd, TriggerPersistence.FireOnce)
					.TriggerCondition(data => data.TriggerParameters.SubjectServer is Archives)
					.Instruction()
					.Effects(data => new BreachServerEffect(data.GameState.HQ, false))
					.Instruction()
					.Effects(data => new BreachServerEffect(data.GameState.RnD, false));
		}
	}
}
