/*
 * Makes a run on any server. On the first Corp-controlled end-the-run effect during the run, the
 * Corp may pay a cost: reveal and trash X random HQ cards, where X is the number of cards in the
 * root of the current server. If the cost is not paid, the run does not end.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
  public class Shred : Netrunner.Engine.CardRules
  {
    public override void OnInstantiate()
    {
      Costs.EffectCost cost = new Costs.EffectCost() { CanBePaidFunc = (context) => 
      {
        // Payable only if HQ holds at least X cards. For example, with 2 root cards and 1 card in
        // HQ the Corp cannot pay, so the end of the run is prevented.
        return context.GameState.HQ.Hand.Count >= GetRootCardCount(context);
      }, EffectsFunc = (context, cards) =>
      {
        int num = GetRootCardCount(context);
        // With X of 0, the payment is an empty effect list.
        if(num <= 0)
          return new List<RulesEffect>();

        // The same random cards are revealed and then trashed, in that order.
        var selected = NetrunnerUtilities.RandomUniqueList(context.GameState.HQ.Hand, num, context.GameState.RNG);
        return new List<RulesEffect>() { new RevealEffect(PlayerSide.Corporation, selected), new TrashEffect(selected) };
      }, Description = "reveal and trash X cards from HQ at random (X is the number of cards in the root of this server)"};
      CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility());
      CardDefinitionUtilities.Instruction_NestedEffectCost(AddTriggeredInterruptAbility()
        .Description("Prevent the run from ending unless the Corp reveals and trashes X cards from HQ at random, where X is the number of cards in the root of this server.")
        .RelevanceCondition(IsFirstCorpControlledEtr)
      , PlayerSide.Corporation, cost)
        .IfNotPaid()
        .Instruction()
        .Effects((data) =>
        {
          return new PreventEtrEffect();
        });
    }

    /// <summary>
    /// True when a pending EndTheRunEffect comes from a Corp-controlled source and no run-end
    /// prevention has been recorded in this run yet. That limits the interrupt to the first such
    /// end-the-run effect.
    /// </summary>
    private bool IsFirstCorpControlledEtr(AbilityInvocationData data, List<RulesEffect> effects)
    {
      return effects.Any(e => e is EndTheRunEffect && e.AbilitySource?.Controller == PlayerSide.Corporation) && data.GameState.RunHistory.None<RunEndPreventedRecord>();
    }

    internal static int GetRootCardCount(Costs.EffectCostContext context)
    {
      // A null current server or root counts as 0.
      return context.GameState.CurrentServer?.Root.Count ?? 0;
    }
  }
}
