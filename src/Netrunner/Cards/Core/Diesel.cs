/*
 * The play ability draws 3 cards for the Runner, with no targets or conditions.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Diesel : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction()
                            .Effects(data => new DrawCardsEffect(PlayerSide.Runner, 3));
        }
    }
}
