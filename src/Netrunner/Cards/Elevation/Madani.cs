/*
 * One ability spends a click to host any number of grip programs faceup here. A second, free and
 * once per turn, offers install actions for hosted programs.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
  public class Madani : CardRules
  {
    public override void OnInstantiate() 
    {
      // Min 0 lets the Runner host nothing. Max is the grip count, but only programs are valid
      // targets.
      AddPaidAbility(Costs.ONE_CLICK).Description("Host any number of programs from your grip faceup on this hardware.")
        .Instruction().Targets((data) =>
        {
          return new TargetDefinition() { ChoosingPlayer = PlayerSide.Runner, Min = 0, Max = data.GameState.GripCountForRevealOrTrash, ValidTargets= data.GameState.GetGripForRevealOrTrash().Where(ci => ci.IsProgram).ToList() };
        })
        .Effects((data) =>
        {
          return new HostCardEffect(data.GetTargetList(), data.SourceCard, false);
        });

      // Available only while something is hosted.
      CardDefinitionUtilities.OncePerTurn(AddPaidAbility(Costs.NONE).Description("Install 1 hosted program.").AbilityCondition((data) =>
      {
        return data.SourceCard.HostChildren.Count > 0;
      })).Instruction().ResolutionTimeActions(InstallHostedProgram);
    }

    /// <summary>
    /// Builds one runner install action per hosted program; non-program children are left out, so
    /// the array can be empty.
    /// </summary>
    private AvailableAction[] InstallHostedProgram(AbilityInvocationData data)
    {
      return data.SourceCard.HostChildren.Where(ci => ci.IsProgram).Select(ci => new AvailableAction() {
        Type = PlayerActionType.InstallRunner,
        Card1 = ci
      }).ToArray();
    }
  }
}
