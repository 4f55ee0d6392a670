/*
 * Adds 1 bad publicity when this agenda is scored or stolen. At the end of the Corporation's
 * action phase, if any agenda was scored this turn, it removes the current tag count and then
 * gives 3 tags.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint {
  public class WitchHunt : CardRules
  {
    public override void OnInstantiate() {
      AddTriggeredAbility(EventTrigger.OnScore, EventTrigger.OnStolen)
          .Instruction()
          .Effects(data => new BadPublicityEffect(1));
      AddTriggeredAbility(EventTrigger.OnCorpActionPhaseEnd)
          .AbilityCondition(data => data.GameState.TurnHistory.Any<AgendaScoredRecord>())
          .Instruction()
          .Effects(data => new RulesEffect[] {
              new RemoveTagEffect(data.GameState.Tags),
              new TagsEffect(3)
          });
    }
  }
}
