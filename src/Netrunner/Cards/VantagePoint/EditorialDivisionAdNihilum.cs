/*
 * Adds a bad-publicity trigger that fires only while the turn history has no BadPublicityRecord.
 * It then searches the deck for one card that passes SearchFilter, reveals it and adds it to hand.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
  public class EditorialDivisionAdNihilum : CardRules
  {
    public override void OnInstantiate() {
      CardDefinitionUtilities.Instruction_RevealAndAddSearchedCardToHand(CardDefinitionUtilities.Instruction_SearchDeckForOneCard(AddTriggeredAbility(EventTrigger.OnBadPublicity).
        TriggerCondition(data => data.GameState.TurnHistory.None<BadPublicityRecord>()), SearchFilter));
    }

    private bool SearchFilter(AbilityInvocationData data, CardInstance card) {
      // Agendas are rejected before subtypes are checked. Any other card matches if its final
      // subtypes include BlackOps, GrayOps or Liability.
      if (card.Info.Type == CardType.Agenda) {
        return false;
      }
      var subtypes = card.GetFinalSubtypes();
      return subtypes.Contains(Subtype.BlackOps) || subtypes.Contains(Subtype.GrayOps) || subtypes.Contains(Subtype.Liability);
    }
  }
}
