/*
 * The play ability gives the Runner 3 credits, with no targets or conditions.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class EasyMark : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction()
                            .Effects(data => new GainCreditsEffect(PlayerSide.Runner, 3));
        }
    }
}
