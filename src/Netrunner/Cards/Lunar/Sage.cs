/*
 * Strength rises by the game's total free memory, so 2 free memory adds 2; it breaks code gates
 * and barriers.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class Sage : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_ModifyOwnStrength(pData => pData.GameState.GetTotalFreeMemory());
            StandardIcebreakingAbility(2, 1, Subtype.CodeGate, Subtype.Barrier);
        }
    }
}
