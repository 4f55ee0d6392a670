/*
 * Defines a Corporation play ability with two modes, of which exactly one is chosen. Each mode
 * trades Corporation credits against the Runner's clicks next turn: 6 credits for one fewer click,
 * or 10 credits for one more.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
  public class CaveatEmptor : CardRules
  {
    public override void OnInstantiate() {
      var play = AddPlayAbility();
      // Each Mode is followed by two Instructions: credits for the Corporation, then a signed
      // click change for the Runner (-1 or +1).
      play.Instruction().Modes().SelectionCount(1).Mode("Gain 6{credit}. The Runner gets −1 allotted {click} for their next turn.").
        Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 6)).
        Instruction().Effects(data => new ModifyClicksAllottedNextTurnEffect(PlayerSide.Runner, -1)).
      Mode("Gain 10{credit}. The Runner gets +1 allotted {click} for their next turn.").
        Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 10)).
        Instruction().Effects(data => new ModifyClicksAllottedNextTurnEffect(PlayerSide.Runner, 1));
    }
  }
}
