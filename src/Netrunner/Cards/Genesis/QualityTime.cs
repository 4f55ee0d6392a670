/*
 * When played, the runner draws 5 cards.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class QualityTime : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_DrawCards(PlayerSide.Runner, 5);
        }
    }
}
