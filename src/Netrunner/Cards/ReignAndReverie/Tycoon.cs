/*
 * Barrier icebreaker with an encounter-scoped pump.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.ReignAndReverie
{
	public class Tycoon : CardRules
	{
		public override void OnInstantiate()
		{
			// The Corp gains 2 credits when another card's encounter ends after a subroutine was
			// broken during it.
			CardDefinitionUtilities.TriggerCondition_BrokeSubThisEncounter(AddTriggeredAbility(EventTrigger.OnOtherEncounterEnded)).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2));
			StandardIcebreakingAbility(1, 2, Subtype.Barrier);
			StandardPumpAbility(2, 3, RulesScope.Encounter);
		}
	}
}
