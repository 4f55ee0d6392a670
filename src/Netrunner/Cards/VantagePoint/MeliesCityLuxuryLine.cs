/*
 * Makes the Runner spend one extra click to steal this agenda and gives the Corporation one click
 * when it is scored.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint {
  public class MeliesCityLuxuryLine : CardRules
  {
    public override void OnInstantiate() {
      AddAdditionalCost("As an additional cost to steal this agenda, the Runner must spend {click}.", SpendingType.Steal, Costs.ONE_CLICK);
      AddTriggeredAbility(EventTrigger.OnScore)
          .Instruction()
          .Effects(data => new GainClicksEffect(PlayerSide.Corporation, 1));
    }
  }
}
