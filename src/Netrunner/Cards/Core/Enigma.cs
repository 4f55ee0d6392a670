/*
 * Registers two subroutines in call order: the Runner loses one click, then the shared end-the-run
 * helper.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Enigma : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("The Runner loses 1 click.").Instruction()
                .Effects(data => new LoseClicksEffect(PlayerSide.Runner, 1));
            Subroutine_EndTheRun();
        }
    }
}
