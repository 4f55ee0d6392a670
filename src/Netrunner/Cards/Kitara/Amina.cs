using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
	public class Amina : CardRules
	{
		/// <summary>
		/// The credit loss is limited to the first full break each turn, so later full breaks that
		/// turn cost the Corp nothing.
		/// </summary>
		public override void OnInstantiate()
		{
			//Code Gates
			StandardIcebreakingAbility(2, 3, Subtype.CodeGate);
			//Strength boost for the remainder of the encounter
			StandardPumpAbility(2, 3, RulesScope.Encounter);
			//The Corp loses 1[Credit] the first time this program fully breaks an ice with the subroutine per turn
			CardDefinitionUtilities.TriggerCondition_FirstTimeCardFullyBrokeIceThisTurn(AddTriggeredAbility(EventTrigger.OnSubroutineBroken)).Instruction().Effects(data => new LoseCreditsEffect(PlayerSide.Corporation, 1));
		}
	}
}
