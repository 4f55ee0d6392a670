/*
 * On score, the Corporation gains 7 credits if it has at least 7 and otherwise loses 7, so holding
 * 6 credits means a loss.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
	public class CorporateWar : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(data => (data.GameState.CorpCredits < 7) ? (RulesEffect)new LoseCreditsEffect(PlayerSide.Corporation, 7) : new GainCreditsEffect(PlayerSide.Corporation, 7));
		}
	}
}
