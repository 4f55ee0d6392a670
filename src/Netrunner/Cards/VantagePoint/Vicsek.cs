/*
 * Defines an ice with two subroutines, one scaled by the Runner's current tags and one that tags
 * once and then trashes this ice.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Vicsek : CardRules
    {
        public override void OnInstantiate()
        {
            // X is read from GameState.Tags when both effects are built in the same array, so they
            // share one value. For example, with 2 tags the Runner takes 2 net damage and then
            // gains 2 more tags.
            AddSubroutineAbility("Do X net damage and give the Runner X tags. X is equal to the number of tags the Runner has.").Instruction().Effects(
                data => new RulesEffect[] { new DamageEffect(data.GameState.Tags, DamageType.Net), new TagsEffect(data.GameState.Tags) }
                );

            // The two instructions are chained, so the tag is given first and the ice is trashed
            // after it.
            AddSubroutineAbility("Give the Runner 1 tag. Trash this ice.").Instruction().Effects(
                data => new TagsEffect(1)).
                Instruction().Effects(data => new TrashEffect(data.SourceCard));
        }
    }
}
