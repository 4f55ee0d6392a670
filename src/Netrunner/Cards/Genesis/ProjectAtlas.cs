/*
 * On score, places one agenda counter for each advancement token beyond 3, floored at 0, so 5
 * tokens give 2 and 2 tokens give 0. Each counter pays for searching R&D for any card, which is
 * revealed and added to HQ.
 */
using System;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
	public class ProjectAtlas : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(data => new PlaceAgendaCounterEffect( Math.Max(0, data.TriggerParameters.OriginalCard.AdvancementTokens - 3)));
			var searchAbility = AddPaidAbility(new Costs { AgendaCounters = 1 })
				.Description("Search R&D for 1 card, reveal it, and add it to HQ. Shuffle R&D.");
			CardDefinitionUtilities.Instruction_RevealAndAddSearchedCardToHand(CardDefinitionUtilities.Instruction_SearchDeckForOneCard(searchAbility,
				(data, card) => true));
		}
	}
}
