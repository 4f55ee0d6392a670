/*
 * After a successful run on HQ, the Runner may trash this card to derez one rezzed Corp card of
 * their choice; the target step runs only if the trash cost is paid.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
  public class MaglectricRapid748Mod : CardRules
  {
    public override void OnInstantiate()
    {
      CardDefinitionUtilities.Targets_RunnerPicksOneOf(
        CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition((data) =>
        {
          return data.TriggerParameters.SubjectRun.CurrentTarget is HQ;
        }).Optional(), (data) => Costs.TRASH).IfPaid().Instruction(), (data) =>
      {
        return data.GameState.GetInstalledCorpCards().Where(c => c.IsRezzed);
      })
      .Effects((data) =>
      {
        return new DerezEffect(data.GetTarget());
      });
    }
  }
}
