/*
 * Defines ice with three subroutines in order: give 1 tag, do 1 net damage, and do 2 net damage
 * only if the Runner has at least 2 tags.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation
{
    public class Doomscroll : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("Give the Runner 1 tag.")
                .Instruction().Effects((data) => { return new TagsEffect(1); });

            Subroutine_Damage(1, DamageType.Net);

            // The tag count is read when this subroutine resolves. A tag given earlier by the
            // first subroutine therefore counts toward the 2-tag threshold.
            AddSubroutineAbility("Do 2 net damage if the Runner has at least 2 tags.")
                .Instruction()
                    .InstructionCondition(data => data.GameState.Tags >= 2)
                    .Effects((data) =>
                    {
                        return new DamageEffect(2, DamageType.Net);
                    });
        }
    }
}
