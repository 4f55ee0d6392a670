/*
 * Lets the Runner optionally host the top card of the stack faceup on this card after a Runner
 * card is installed for zero credits. The hosted cards are offered as extra cards to play or
 * install. Any still hosted are trashed at the end of the Runner's turn.
 */
using System.Linq;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
  public class Bling : CardRules
  {
    public override void OnInstantiate()
    {
      // Fires only for Runner cards whose install cost the Runner no credits.
      AddTriggeredAbility(EventTrigger.OnOtherInstalled).Optional()
        .TriggerCondition((data) =>
        {
          return data.TriggerParameters.SubjectCard.Info.Side == PlayerSide.Runner && data.TriggerParameters.RunnerCreditsSpent == 0;
        })
        .Instruction()
        .Effects((data) =>
        {
          // Stack[0] is the top card; when the stack is empty the effect is null and nothing is
          // hosted.
          if(data.GameState.Stack.Any())
            return new HostCardEffect(data.GameState.Stack[0], data.SourceCard, false, CardState.FaceUp);

          return null;
        });
      
      // BlingState exposes the hosted cards to play and install.
      AddStaticAbility((card) => new BlingState());
      // Trashes every hosted child at once; the condition also checks that the Runner is the
      // active player.
      AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd).TriggerCondition(data => data.GameState.GetActivePlayer() == PlayerSide.Runner)
        .Instruction()
        .Effects((data) =>
        {
          return new TrashEffect(data.SourceCard.HostChildren.ToList());
        });
    }

    public class BlingState : StateEffect
    {
      /// <summary>
      /// Returns a fresh list, so changes made while installing do not alter the list handed back.
      /// </summary>
      public override List<CardInstance> GetExtraCardsForPlayOrInstall()
      {
        return Owner.HostChildren.ToList();
      }
    }
  }
}
