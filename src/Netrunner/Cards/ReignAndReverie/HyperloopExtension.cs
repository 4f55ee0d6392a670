using Netrunner.Engine;

namespace Netrunner.Cards.ReignAndReverie
{
	public class HyperloopExtension : CardRules
	{
		/// <summary>
		/// Triggers on both scores and steals, each giving 3 credits.
		/// </summary>
		public override void OnInstantiate()
		{
			//Whenever you score or steal an agenda - Gain 3{credit}.
			AddTriggeredAbility(EventTrigger.OnScore, EventTrigger.OnStolen).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3));
		}
	}
}
