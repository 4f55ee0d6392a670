/*
 * Runs HQ. On a successful HQ run, the Runner takes 1 tag and the Corp loses 3 credits, then the
 * Runner gains twice what was lost.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
  public class TransferofWealth : CardRules
  {
    public override void OnInstantiate()
    {
      CardDefinitionUtilities.Instruction_RunHQ(AddPlayAbility())
        .LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun)
        .TriggerCondition((data) =>
        {
          return data.GameState.CurrentServer is HQ;
        }).Instruction().Effects((data) =>
        {
          // Both effects resolve in a single instruction, before the gain that follows.
          return new RulesEffect[] {
            new TagsEffect(1),
            new LoseCreditsEffect(PlayerSide.Corporation, 3)
          };
        }).Instruction().Effects((data) =>
        {
          // Reads the recorded amount rather than 3; if 2 credits are shown lost, the Runner gains
          // 4.
          int lost = GetCreditsLost(data);
          return new GainCreditsEffect(PlayerSide.Runner, lost * 2);
        });
    }

    private static int GetCreditsLost(AbilityInvocationData data)
    {
      // Takes the lone LoseCreditsRecord from this resolution, or 0 when none exists.
      return data.ResolutionHistory.OfType<LoseCreditsRecord>().SingleOrDefault()?.AmountLost ?? 0;
    }
  }
}
