/*
 * When stolen, the Corporation may move any card from Archives to HQ. When scored, it gets 2
 * agenda counters. A once-per-turn paid ability costs 1 agenda counter plus trashing the card at
 * index 0 of R&D, and then moves an Archives card the Corporation picks to HQ.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint {
  public class TheBasaltSpire : CardRules
  {
    public override void OnInstantiate() {
      AddTriggeredAbility(EventTrigger.OnStolen)
          .Optional()
          .Instruction()
          .InstructionCondition(data => data.GameState.Archives.Discard.Any())
          .Targets_CorpPicksOneOf(
            data => data.GameState.Archives.Discard
          )
          .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ));

      AddTriggeredAbility(EventTrigger.OnScore)
          .Instruction()
          .Effects(data => new PlaceAgendaCounterEffect(2));

      var runForeverAbility = AddPaidAbility(new Costs() {
          AgendaCounters = 1,
          EffectCosts = new System.Collections.Generic.List<Costs.EffectCost>() {
            new Costs.EffectCost() {
                // Reports the cost as unpayable when R&D is empty, which also keeps Deck[0] from
                // being read on an empty deck.
                CanBePaidFunc = ctx => ctx.GameState.RnD.Deck.Any(),
                EffectsFunc = (ctx, _) => new System.Collections.Generic.List<RulesEffect>() { new TrashEffect(ctx.GameState.RnD.Deck[0]) }
            }
          }
      }).OncePerTurn()
      .Instruction();

      // The instruction builder is kept in a variable so the condition, targeting and effect
      // attach to that same instruction. The condition skips the move when Archives is empty.
      runForeverAbility
        .InstructionCondition(data => data.GameState.Archives.Discard.Any())
        .Targets_CorpPicksOneOf(
          data => data.GameState.Archives.Discard
        )
        .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ));
    }
  }
}
