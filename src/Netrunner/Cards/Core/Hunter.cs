/*
 * A single subroutine runs a trace with value 3 and gives the Runner one tag on success.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Hunter : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("Trace(3) - If successful, give the Runner 1 tag.").Instruction_Trace(3, data => new TagsEffect(1));
        }
    }
}
