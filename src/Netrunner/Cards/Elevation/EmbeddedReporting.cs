/*
 * Adds Dividends(2) and an optional ability at the end of the Corporation's turn. If the
 * Corporation pays one agenda counter, it searches for one operation, reveals it to the Runner and
 * moves it into R&D.
 */
using Netrunner.Engine;
using System;
using System.Linq;

namespace Netrunner.Cards.Elevation
{
    public class EmbeddedReporting : CardRules
    {
        public override void OnInstantiate()
        {
            Dividends(2);
            // Both later steps return null when the search found nothing, so an empty search adds
            // no effect.
            CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
                CardDefinitionUtilities.Instruction_NestedCost(
                    AddTriggeredAbility(new[] { EventTrigger.OnCorpTurnEnd }).Optional(), 
                    data => new Costs { AgendaCounters = 1 }).IfPaid(), (data, card) => card.Info.Type == CardType.Operation)
            .Instruction().Effects(data => data.SearchedCards.Any() ? new RevealEffect(PlayerSide.Runner, data.SearchedCards.Single()) : null)
            .Instruction().Effects(data => data.SearchedCards.Any() ? new MoveCardsEffect(data.SearchedCards.Single(), CardInstanceZoneType.RnD, true) : null);
        }
    }
}
