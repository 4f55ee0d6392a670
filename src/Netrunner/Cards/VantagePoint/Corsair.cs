/*
 * Sets up a barrier-breaking ability and a second paid ability that weakens an encountered
 * barrier.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint {
  public class Corsair : CardRules {
    public override void OnInstantiate() {
      StandardIcebreakingAbility(1, 1, new Subtype[] { Subtype.Barrier });
      // Offered only while the encountered ice has Barrier among its final subtypes. The -3
      // strength mod is scoped to the encounter, and the 1 credit may only come from cards with
      // the Stealth subtype.
      AddPaidAbility(Costs.FromCredits(1))
          .Description(
              "The barrier you are encountering gets −3 strength for the remainder of this encounter. Spend credits only from stealth cards to use this ability")
          .AbilityCondition(data => data.GameState.EncounteredIce != null && data.GameState.EncounteredIce.GetFinalSubtypes().Contains(Subtype.Barrier))
          .Instruction()
          .Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, -3, data.GameState.EncounteredIce))
          .CreditSourceRestriction(c => c.GetFinalSubtypes().Contains(Subtype.Stealth));
    }
  }
}
