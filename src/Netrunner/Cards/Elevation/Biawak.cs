/*
 * Builds three subroutines for this ice. In the first two, the Corp picks from two options, and
 * the first option is disabled when the Runner's rig has nothing of the matching kind. A "Goto"
 * routes to the trash branch or the "ETR" label, and the trash branch then jumps to "end" so that
 * it does not also end the run. The third subroutine only ends the run.
 */
using System.Linq;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
  public class Biawak : CardRules
  {
    public override void OnInstantiate() 
    {
      // Registers an alternative rez cost that pairs a negative credit amount with a forfeit
      // effect cost.
      AddAlternativeCost("Biawak Rez", SpendingType.Rez, new Costs { Credits = -10, EffectCosts = new List<Costs.EffectCost>{Costs.EffectCost.Forfeit()} });

      // The response is read back by the key "BiawakChoice1", so the key must match the Choice
      // name. ChosenIndices[0] of 0 means trash a program, and any other index goes to "ETR".
      CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Instruction_TargetAndTrashOneProgram(AddSubroutineAbility("Trash 1 installed program or end the run.").Instruction().Choice("BiawakChoice1", (data) =>
      {
        return new SelectSimpleOptionRequest()
          { DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, Options = new List<string> { "Trash 1 installed program", "End the run" }, EnabledOptions = new List<bool> { data.GameState.Rig.Any(ci => ci.IsProgram), true } };
      }).Goto((data) => { return ((SelectSimpleOptionResponse)data.DecisionResponses["BiawakChoice1"]).ChosenIndices[0] == 0 ? "TrashProgram" : "ETR"; }))
          .Label("TrashProgram").Goto((data) => "end"))
          .Label("ETR");

      // Same shape as the first subroutine, but here the target list and the trash effect are
      // written inline rather than through a helper.
      CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Trash 1 installed resource or end the run.").Instruction().Choice("BiawakChoice2", (data) =>
      {
        return new SelectSimpleOptionRequest()
          { DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, Options = new List<string> { "Trash 1 installed resource", "End the run" }, EnabledOptions = new List<bool> { data.GameState.Rig.Any(ci => ci.IsResource), true } };
      }).Goto((data) => { return ((SelectSimpleOptionResponse)data.DecisionResponses["BiawakChoice2"]).ChosenIndices[0] == 0 ? "TrashResource" : "ETR"; }).Instruction().Label("TrashResource"),
      (data) =>
      {
        return data.GameState.Rig.Where(c => c.IsResource);
      })
      .Effects((data) =>
      {
        return new TrashEffect(data.GetTarget());
      })
      .Goto((data) => "end"))
      .Label("ETR");

      // Third subroutine: a plain end the run.
      Subroutine_EndTheRun();
    }
  }
}
