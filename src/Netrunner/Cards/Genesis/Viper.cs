/*
 * Two trace subroutines: Trace(3) makes the Runner lose 1 click, and Trace(2) ends the run, each
 * only if successful.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Viper : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("Trace(3) - If successful, the runner loses 1 click.").Instruction_Trace(3, data => new LoseClicksEffect(PlayerSide.Runner, 1));
            AddSubroutineAbility("Trace(2) - If successful, end the run.").Instruction_Trace(2, data => new EndTheRunEffect());
        }
    }
}
