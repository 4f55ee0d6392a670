/*
 * Optionally, when another card is stolen or scored, reveals the grip and the Corp picks one card
 * from it to trash.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class VeraIvanovnaShuyskaya : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnOtherStolen, EventTrigger.OnOtherScored).Optional().Instruction().Effects(data => new RevealEffect(PlayerSide.Corporation, data.GameState.GetGripForRevealOrTrash())).Instruction().Targets_CorpPicksOneOf(data => data.GameState.GetGripForRevealOrTrash()).Effects(data => new TrashEffect(data.GetTarget()));
		}
	}
}
