using Netrunner.Engine;

namespace Netrunner.Cards.ReignAndReverie
{
	public class TheOutfitFamilyOwnedandOperated : CardRules
	{
		/// <summary>
		/// Gives a flat 3 credits per event, whatever amount is received.
		/// </summary>
		public override void OnInstantiate()
		{
			//Whenever the Corp receives any amount of Bad Publicity - Gain 3{credit}.
			AddTriggeredAbility(EventTrigger.OnBadPublicity).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3));
		}
	}
}
