/*
 * Lets the Runner look at the top card of R&D when another card of type Hardware is installed. It
 * also fires when such a card is trashed, either by the Runner's side or as a cost. The look is
 * skipped when R&D is empty.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
  public class Hiram0missionSvenssonShadowofthePast : CardRules
  {
    public override void OnInstantiate() {
      AddTriggeredAbility(new[] { EventTrigger.OnOtherInstalled, EventTrigger.OnOtherTrashed }).
        TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == CardType.Hardware && (data.TriggerParameters.TriggerType == EventTrigger.OnOtherInstalled || 
        data.TriggerParameters.IsTrashBySide(PlayerSide.Runner) || data.TriggerParameters.TrashReason == TrashReason.Cost)).Instruction().
        InstructionCondition(data => data.GameState.RnD.Deck.Any()).Effects(data => new LookAtCardEffect(data.GameState.RnD.Deck.First(), PlayerSide.Runner, true));
    }
  }
}
