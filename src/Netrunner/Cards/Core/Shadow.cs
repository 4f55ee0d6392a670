/*
 * Advanceable ice with strength that scales per advancement. It has two subroutines: the Corp
 * gains 2 credits, then a trace-3 that gives one tag on success.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Shadow : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            AddStaticAbility(card => new StrengthPerAdvancementState());
            AddSubroutineAbility("The Corp gains 2{credit}.").Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2));
            AddSubroutineAbility("Trace(3) - If successful, give the Runner 1 tag.").Instruction_Trace(3, data => new TagsEffect(1));
        }
    }
}
