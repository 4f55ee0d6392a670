/*
 * Registers one play ability whose single instruction draws three cards for the Corporation side.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AnonymousTip : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_DrawCards(PlayerSide.Corporation, 3);
        }
    }
}
