/*
 * Playable only while the heap holds a program; it costs double. The Runner must install one heap
 * program, then may move up to one heap program to the top of the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
  public class Scrounge : Netrunner.Engine.CardRules
  {
    public override void OnInstantiate()
    {
      AddPlayCondition((data) =>
      {
        return data.GameState.Heap.Where(ci => ci.Info.Type == CardType.Program).Any();
      });
      // Adds the double play cost as an extra condition on playing this card.
      AdditionalCost_Double();
      // The install step resolves first, so the later target list is rebuilt from the heap after
      // it. A null target means the Runner chose none, and nothing moves.
      CardDefinitionUtilities.Targets_RunnerPicksUpToOneOf(CardDefinitionUtilities.RTA_RunnerMustInstallOneOf(AddPlayAbility().Instruction(), (data) =>
      {
        return data.GameState.Heap.Where(ci => ci.Info.Type == CardType.Program);
      }).Instruction(), (data) =>
      {
        return data.GameState.Heap.Where(ci => ci.Info.Type == CardType.Program);
      })
        .Effects((data) =>
        {
          var card = data.GetTargetOrNull();
          if(card != null)
            return new MoveCardsEffect(card, CardInstanceZoneType.Stack);

          return null;
        });
    }
  }
}
