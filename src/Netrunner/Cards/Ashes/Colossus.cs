using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Colossus : CardRules
    {
        // The Corp may advance this ice when it is installed or the Runner approaches it.
        // This ice gets +1[Strength] for each hosted advancement token.
        // [Subroutine] Give the Runner 1 tag. If there are 3 or more hosted advancement tokens, instead give the Runner 2 tags.
        // [Subroutine] Trash 1 installed program. If there are 3 or more hosted advancement tokens, instead trash 1 installed program and 1 installed resource.
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            StaticAbility_StrengthPerAdvancement();

        AddSubroutineAbility("Give the Runner 1 tag. If there are 3 or more hosted advancement tokens, instead give the Runner 2 tags.")
            .Instruction().Effects((data) =>
        {
            // Read at resolution: 3 or more tokens give 2 tags, and 0 to 2 give 1.
            return data.SourceCard.AdvancementTokens >= 3 ? new TagsEffect(2) : new TagsEffect(1);
        });
            // With 3 or more tokens the flow jumps to the combined label and then to "end".
            // Otherwise it falls to "trash_program", where the helper's single program trash
            // follows. The jump to "end" keeps the first branch from also running that trash.
            CardDefinitionUtilities.Instruction_TargetAndTrashOneProgram(
            AddSubroutineAbility("Trash 1 installed program. If there are 3 or more hosted advancement tokens, instead trash 1 installed program and 1 installed resource.")
           .Instruction().Goto((data) => data.SourceCard.AdvancementTokens >= 3 ? "trash_program_and_resource" : "trash_program").Instruction()
           .Label("trash_program_and_resource").Targets((data, previousTargets) => new TargetDefinition()
           {
               ChoosingPlayer = PlayerSide.Corporation,
               Min = data.GameState.Rig.Any(c => c.IsProgram) ? 1 : 0,
               Max = data.GameState.Rig.Any(c => c.IsProgram) ? 1 : 0,
               ValidTargets = Enumerable.ToList(data.GameState.Rig.Where(c => c.IsProgram))
           },
           (data, previousTargets) => new TargetDefinition()
           {
               ChoosingPlayer = PlayerSide.Corporation,
               Min = data.GameState.Rig.Any(c => c.Info.Type == CardType.Resource) ? 1 : 0,
               Max = data.GameState.Rig.Any(c => c.Info.Type == CardType.Resource) ? 1 : 0,
               ValidTargets = Enumerable.ToList(data.GameState.Rig.Where(c => c.Info.Type == CardType.Resource))
           }
           ).Effects((data) =>
{
// Either list may be empty. Min and Max drop to 0 when nothing matches, so both choices are
// trashed in one effect.
var trashingCards = Enumerable.ToList(data.GetTargetList(0).Concat(data.GetTargetList(1)));
return new TrashEffect(trashingCards);
}).Goto(_ => "end"))
           .Label("trash_program");

        }
    }

}
