/*
 * Defines three subroutines that each trash one installed Runner card chosen by the Corporation: a
 * resource, a piece of hardware or a program. Each is gated by
 * NoRunnerCardTrashedThisEncounterYet, so once any Runner card has been trashed in the current ice
 * encounter, the rest do nothing. Each also needs at least one matching card in the rig, and its
 * target list uses the same filter as that check.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
  public class SorocabanBlade : CardRules
  {
    public override void OnInstantiate() {
      CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Trash 1 installed resource.").Instruction().
        InstructionCondition(data => NoRunnerCardTrashedThisEncounterYet(data) && data.GameState.Rig.Any(c => c.IsResource)), 
        data => data.GameState.Rig.Where(c => c.IsResource).ToList()).Effects(data => new TrashEffect(data.GetTarget()));
      CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Trash 1 installed piece of hardware.").Instruction().
        InstructionCondition(data => NoRunnerCardTrashedThisEncounterYet(data) && data.GameState.Rig.Any(c => c.Info.Type == CardType.Hardware)), 
        data => data.GameState.Rig.Where(c => c.Info.Type == CardType.Hardware).ToList()).Effects(data => new TrashEffect(data.GetTarget()));
      CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Trash 1 installed program.").Instruction().
        InstructionCondition(data => NoRunnerCardTrashedThisEncounterYet(data) && data.GameState.Rig.Any(c => c.IsProgram)), 
        data => data.GameState.Rig.Where(c => c.IsProgram).ToList()).Effects(data => new TrashEffect(data.GetTarget()));
    }

    private bool NoRunnerCardTrashedThisEncounterYet(AbilityInvocationData data) {
      // The latest IceEncounteredRecord timestamp marks the start of the encounter. Any
      // Runner-side TrashRecord with a later timestamp means a trash has already happened; for
      // example, an encounter at 40 and a trash at 42 give false.
      ulong lastEncounterTimestamp = data.GameState.TurnHistory.LastOfTypeOrNull<IceEncounteredRecord>().Timestamp;
      return !data.GameState.TurnHistory.OfType<TrashRecord>().Any(r => r.Timestamp > lastEncounterTimestamp && r.TrashedCard.Info.Side == PlayerSide.Runner);
    }
  }
}
