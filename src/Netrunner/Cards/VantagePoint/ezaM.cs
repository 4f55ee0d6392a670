/*
 * Defines two cards with subroutines. The first can spend a click to swap with another installed
 * ice, look at the top of R&D and optionally move that card to the bottom, and give all ice +1
 * strength for the run. The second, paid from HQ by trashing itself, searches for a Barrier and a
 * different Sentry and reveals and adds any found to HQ. It also makes the Runner lose 2 credits
 * and ends the run twice.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
  public class ezaM : CardRules
  {
    public override void OnInstantiate() {
      // AbilityCondition blocks the swap when no other installed ice exists. This matches the
      // target list, which also excludes the source card.
      CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPaidAbility(Costs.ONE_CLICK).Description("Swap this ice with another installed piece of ice.").AbilityCondition(data => data.GameState.GetAllIce().Any(ci => ci != data.SourceCard)).Instruction(),
          data => data.GameState.GetAllIce().Where(ci => ci != data.SourceCard)).
        Effects(data => new SwapCardLocationsEffect(data.SourceCard, data.GetTarget()));
      // R&D is checked for cards again before the options. "Add to bottom" moves whatever card is
      // on top at that moment, and "Decline" runs an empty instruction.
      AddSubroutineAbility("Look at the top card of R&D. You may add that card to the bottom of R&D.").
        Instruction().InstructionCondition(data => data.GameState.RnD.Deck.Any()).
        Effects(data => new LookAtCardEffect(data.GameState.RnD.Deck.First(), PlayerSide.Corporation, true)).
        Instruction().InstructionCondition(data => data.GameState.RnD.Deck.Any()).Options().
        Option("Add to bottom of R&D").Instruction().Effects(data => new MoveCardsEffect(data.GameState.RnD.Deck.First(), CardInstanceZoneType.RnD, false)).
        Option("Decline").Instruction();
      // The modifier returns 1 for ice and 0 for every other card. The state is scoped to the run.
      AddSubroutineAbility("Each piece of ice gets +1 strength for the remainder of this run.").
        Instruction().Effects(data => new StateCreationEffect(new ModifyCardStrengthState(pData => { return pData.CardToModify.IsIce ? 1 : 0; }), RulesScope.Run));
    }
  }
}

namespace Netrunner.Cards.VantagePoint
{
  public class Tocsin : CardRules
  {
    public override void OnInstantiate() {
      Ability addPaidAbility = AddPaidAbility(new Costs {
        Clicks = 1, Credits = 1, TrashThis = true
      }).ActiveInZone(CardInstanceZoneType.HQ);
      // The inner search takes one Barrier and the outer search takes one Sentry not already in
      // SearchedCards. This stops an ice that is both Barrier and Sentry from being taken twice.
      CardDefinitionUtilities.Instruction_SearchDeck(CardDefinitionUtilities.Instruction_SearchDeck(addPaidAbility, 1, (data, card) => card.Info.Type == CardType.ICE && card.GetFinalSubtypes().Contains(Subtype.Barrier)), 1, (data, card) 
        => card.Info.Type == CardType.ICE && card.GetFinalSubtypes().Contains(Subtype.Sentry) && !data.SearchedCards.Contains(card)).Instruction()
        .Effects(data => 
        { 
          // If neither search found a card, nothing is revealed or moved.
          return data.SearchedCards.Any() ? new RulesEffect[] { new RevealEffect(PlayerSide.Corporation, data.SearchedCards), 
            new MoveCardsEffect(data.SearchedCards, CardInstanceZoneType.HQ, false) } : Array.Empty<RulesEffect>();
        });
      AddSubroutineAbility("The Runner loses 2{credit}.").Instruction().Effects(data => new LoseCreditsEffect(PlayerSide.Runner, 2));
      // Calling this twice adds two separate End the Run subroutines.
      Subroutine_EndTheRun();
      Subroutine_EndTheRun();
    }
  }
}
