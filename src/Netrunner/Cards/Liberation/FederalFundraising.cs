/*
 * This is an optional Corp turn-start trigger. The Corporation looks at the top 3 cards of R&D and
 * reorders them. If this card's server has no ice, the Corporation can then choose to draw a card
 * or decline.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class FederalFundraising : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            // RnDTop(3) is read twice: once to look at the cards and once to build the order
            // request. The ids in the response are turned back into instances for
            // ReorderRnDEffect. Goto jumps to "end" when the server has ice, which skips the draw
            // choice.
            CardDefinitionUtilities.Instruction_DrawCards(AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).Optional()
                .Instruction().Effects((data) => new LookAtCardEffect(data.GameState.RnDTop(3), PlayerSide.Corporation, false))
                .Instruction().Choice("order", (dtData) => new OrderCardsRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    CardIds = dtData.GameState.RnDTop(3).Select( (ci) => ci.InstanceID).ToList()
                }).Effects((dtData) => new ReorderRnDEffect(dtData.GameState.GetInstanceListFromIds(dtData.GetTypedDecision<OrderCardsResponse>("order").OrderedCardIds))).Goto( (data) => data.SourceCard.Server.Ice.Any() ? "end" : "")
                .Instruction().Options().Option("Draw a card"),
                PlayerSide.Corporation, 1).Option("Decline")
                .Instruction();
                
        }
    }
}
