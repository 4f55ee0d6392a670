/*
 * Lets the Runner host this hardware on an installed non-AI icebreaker, on install and at the
 * start of each Runner turn. While hosted, it gives its host +1 strength and makes positive
 * strength boosts on the host last for the run.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
  public class GAMEDRAGONPro : CardRules
  {
    public override void OnInstantiate() 
    {
      // "Up to one", so the Runner may skip; a null target returns no effect.
      CardDefinitionUtilities.Targets_RunnerPicksUpToOneOf(
        AddTriggeredAbility(EventTrigger.OnInstall, EventTrigger.OnRunnerTurnBegin).Description("Host this hardware on an installed non-AI icebreaker.").Instruction(),
        (data) =>
        {
          return data.GameState.GetInstalledRunnerCards().Where(card => card.IsIceBreaker && !card.GetFinalSubtypes().Contains(Subtype.AI));
        })
        .Effects((data) =>
        {
          var target = data.GetTargetOrNull();
          if(target == null)
            return null;

          return new HostCardEffect(data.SourceCard, target, true);
        });

      // Only the card this is hosted on gets +1; every other card gets 0.
      AddStaticAbility((card) => new ModifyCardStrengthState((pData) => pData.CardSource.HostParent != pData.CardToModify ? 0 : 1));
      // Extends to run duration any positive strength modifier whose owner is the current host.
      AddStaticAbility((card) => new DurationExtensionState(RulesScope.Run, (effectCandidate) =>
      {
        return effectCandidate is StrengthModifierState csms && csms.Modifier > 0 && csms.Owner == card.HostParent;
      }));
    }
  }
}
