/*
 * Adds 1 memory. After the first successful HQ run, the Runner may host a random HQ card here.
 * Either player can spend a click and return two hosted cards to HQ, and the Runner may then
 * access a random HQ card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
  public class Detente : CardRules
  {
    public override void OnInstantiate()
    {
      AddStaticAbility((card) => new MemoryModifierState(1));
      AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition((data) =>
      {
        // Fires only when the turn history reports no successful HQ run and the current server is
        // HQ.
        return !data.GameState.TurnHistory.SuccessfulHQRun() && data.GameState.CurrentServer is HQ;
      }).Optional().Instruction().Effects((data) =>
      {
        // An empty HQ gives no effect, which also keeps RNG.Next from being called with an empty
        // range.
        if(!data.GameState.HQ.Hand.Any())
          return null;

        // Next(0, count) yields 0 through count-1, a valid index into the hand.
        int ind = data.GameState.RNG.Next(0, data.GameState.HQ.Hand.Count());
        var card = data.GameState.HQ.Hand[ind];
        // When the hook names a title found in HQ, that card replaces the random pick; otherwise
        // the random card stays.
        if(data.GameState.HACK_ForceHQAccessByTitleIfPossible != "") // Override hook for HQ access by title
        {
          var found = data.GameState.HQ.Hand.Where(card => card.Info.Title == data.GameState.HACK_ForceHQAccessByTitleIfPossible).FirstOrDefault();
          if(found != null)
            card = found;
        }

        return new HostCardEffect(card, data.SourceCard, false);
      });

      // Two copies of the ability, one per activating side; the access choice is always the
      // Runner's.
      GiveItBack(PlayerSide.Corporation);
      GiveItBack(PlayerSide.Runner);
    }

    /// <summary>
    /// The effect cost can be paid only with at least two hosted cards, and Min = Max = 2 forces
    /// exactly two to be chosen. Those cards move to HQ as the payment, before the access choice is
    /// made.
    /// </summary>
    private Ability GiveItBack(PlayerSide activationPlayer)
    {
      var effect = new Costs.EffectCost()
      {
        CanBePaidFunc = (data) => data.SourceCard.HostChildren.Count >= 2,
        Min = 2,
        Max = 2,
        SelectionFunc = (data) => data.SourceCard.HostChildren,
        EffectsFunc = (data, cards) =>
        {
          return new List<RulesEffect>() { new MoveCardsEffect(cards, CardInstanceZoneType.HQ) };
        }
      };
      var ability = AddPaidAbility(new Costs() { Clicks = 1, EffectCosts = new List<Costs.EffectCost> { effect } })
        .ActivationPlayer(activationPlayer)
        .Instruction();

      return ability.Choice((data) =>
      {
        return new SelectSimpleOptionRequest() { DecidingPlayer = PlayerSide.Runner, Minimum = 1, Maximum = 1, Options = new List<string> {
          "Access 1 card in HQ at random.",
          "Decline"
        }, EnabledOptions = new List<bool> {
          data.GameState.HQ.Hand.Any(),
          true
        }};
      }).Effects((data) =>
      {
        int choice = data.GetSimpleOptionChoice();
        // Index 1 is "Decline".
        if(choice == 1)
          return null;

        // Checked again because HQ may have emptied since the options were built.
        if(!data.GameState.HQ.Hand.Any())
          return null;

        int ind = data.GameState.RNG.Next(0, data.GameState.HQ.Hand.Count());
        var card = data.GameState.HQ.Hand[ind];
        return new BeginAccessEffect(card);
      });
    }
  }
}
