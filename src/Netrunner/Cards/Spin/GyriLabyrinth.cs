/*
 * Ice with one subroutine that creates a state reducing the Runner's maximum hand size by 2. The
 * state lasts for RulesScope.NextCorpTurn.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class GyriLabyrinth : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("The Runner's maximum hand size is reduced by 2 until the start of the Corp's next turn.")
                .Instruction().Effects((data) => new StateCreationEffect(new MaxHandSizeModifierStateEffect(-2, PlayerSide.Runner), RulesScope.NextCorpTurn));
        }
    }
}
