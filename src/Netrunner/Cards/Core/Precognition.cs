/*
 * Corp event that shows the Corporation the top 5 cards of R&D. The Corporation then chooses the
 * order those cards go back in.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Core
{
    public class Precognition : CardRules
    {
        public override void OnInstantiate()
        {
            // RnDTop(5) is read once for the look and again for the order request. The response's
            // ordered ids are turned back into instances under the key new_order.
            AddPlayAbility().Instruction().Effects(data => new LookAtCardEffect(data.GameState.RnDTop(5), PlayerSide.Corporation))
                .Instruction().Choice("new_order", dtData => new OrderCardsRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    CardIds = dtData.GameState.RnDTop(5).Select(ci => ci.InstanceID).ToList()
                })
                .Effects(dtData => new ReorderRnDEffect(dtData.GameState
                    .GetInstanceListFromIds(dtData.GetTypedDecision<OrderCardsResponse>("new_order").OrderedCardIds)));
        }
    }
}
