/*
 * When a card is rezzed during a run on this card's server, the Corp may trash one installed
 * Trojan program. The ice also gets a bioroid click-break ability and two subroutines: trash a
 * program, and 1 core damage.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
  public class Bumi10 : CardRules
  {
    public override void OnInstantiate()
    {
      // The condition compares the run's current server with this card's server. The Corp then
      // picks one target among installed programs with the Trojan subtype.
      CardDefinitionUtilities.Targets_CorpPicksOneOf(
        AddTriggeredAbility(EventTrigger.OnRez).TriggerCondition((data) =>
        {
          return data.GameState.CurrentServer == data.SourceCard.Server;
        }).Optional().Instruction()
      , (data) =>
      {
        return data.GameState.Rig.Where(ci => ci.Info.Type == CardType.Program && ci.GetFinalSubtypes().Any(st => st == Subtype.Trojan));
      }).Effects((data) =>
      {
        return new TrashEffect(data.GetTarget());
      });

      // Bioroid break costing 1 click per subroutine.
      PaidAbility_BioroidBreak(1);
      Subroutine_TrashOneProgram();
      Subroutine_Damage(1, DamageType.Core, true);
    }
  }
}
