/*
 * Builds a play ability that lets the Corporation look at the top five cards of R&D, trash one of
 * them, move one to HQ, then put the looked-at cards back in an order it chooses. Every later step
 * reads CorpLookedAt, which it expects to hold exactly one entry, so the look must come first.
 * Single() throws if the entry is missing or duplicated.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.VantagePoint
{
  public class Cultivate : CardRules
  {
    public override void OnInstantiate() {
      // Target group 0 picks the card to trash and group 1 picks the card for HQ. Each effect
      // returns null when no target was chosen.
      AddPlayAbility().Instruction().Effects(data => new LookAtCardEffect(data.GameState.RnDTop(5), PlayerSide.Corporation, false)).Instruction().
        Targets(data => new TargetDefinition() { GroupIndex = 0, ChoosingPlayer = PlayerSide.Corporation, 
          Min = 1, Max = 1, ValidTargets = data.GameState.CorpLookedAt.Single().Value })
        .Effects(data => { var card = data.GetTargetOrNull(0, 0); return card == null ? null : new TrashEffect(card); }).
        Instruction().
        Targets(data => new TargetDefinition() { GroupIndex = 1, ChoosingPlayer = PlayerSide.Corporation, 
          Min = 1, Max = 1, ValidTargets = data.GameState.CorpLookedAt.Single().Value })
        .Effects(data => { var card = data.GetTargetOrNull(1, 0); return card == null ? null : new MoveCardsEffect(card, CardInstanceZoneType.HQ, false); })
        .Instruction().Choice("new_order", data => { var decision = new OrderCardsRequest() { DecidingPlayer = PlayerSide.Corporation }; var looked = data.GameState.CorpLookedAt.Single();
          // The order request lists the IDs from the single looked-at entry. The response's
          // ordered IDs are mapped back to card instances for the R&D reorder.
          decision.CardIds = looked.Value.Select(ci => ci.InstanceID).ToList(); return decision;}).
          Effects(data => new ReorderRnDEffect(data.GameState.GetInstanceListFromIds(data.GetTypedDecision<OrderCardsResponse>().OrderedCardIds)));
    }
  }
}
