/*
 * A bioroid break ability and two program-trash subroutines come first. The last is a trace-1
 * subroutine whose success returns an array of 1 core damage and 1 tag.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Ichi10 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(1);
            Subroutine_TrashOneProgram();
            Subroutine_TrashOneProgram();
            AddSubroutineAbility("Trace(1) - If successful, give the Runner 1 tag and do 1 core damage.").Instruction_Trace(1, data => new RulesEffect[] {new DamageEffect(1, DamageType.Core), new TagsEffect(1)});
        }
    }
}
