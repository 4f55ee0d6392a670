/*
 * On score, places one agenda counter, moves the whole HQ hand into R&D and shuffles R&D. The paid
 * ability spends a click and one agenda counter to draw 5 cards.
 */
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
    public class ExecutiveRetreat : CardRules
	{
		public override void OnInstantiate()
		{
			const int numAgendaCounters = 1;
			const int clicks = 1;
			const int cardsToDraw = 5;

			AddPaidAbility(new Costs() { Clicks = clicks, AgendaCounters = numAgendaCounters }).Description($"Draw {cardsToDraw} cards.").Instruction().Effects(data=>new DrawCardsEffect(PlayerSide.Corporation, cardsToDraw));

			// ToList copies the hand first, so the move works on a fixed list rather than the hand
			// it is emptying.
			AddTriggeredAbility(EventTrigger.OnScore).Instruction()
					     .Effects(data => new RulesEffect[]{new PlaceAgendaCounterEffect(numAgendaCounters), new MoveCardsEffect(data.GameState.HQ.Hand.ToList(), CardInstanceZoneType.RnD, false), new ShuffleEffect(CardInstanceZoneType.RnD)});
		}

	}
}
