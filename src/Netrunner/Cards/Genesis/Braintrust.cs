/*
 * On score, places (advancements − 3) / 2 agenda counters using integer division, so 7 tokens give
 * 2. Each counter lowers the cost of ice by 1.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
	public class Braintrust : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(data => new PlaceAgendaCounterEffect((data.TriggerParameters.OriginalCard.AdvancementTokens - 3)/2));
			AddStaticAbility(card => new ModifyCardCostState(pData => (pData.CardToModify.IsIce ? -pData.CardSource.AgendaCounters : 0)));
		}
	}
}
