/*
 * Ice with one end-the-run subroutine whose strength is modified by the value RezzedNEXTIce
 * returns from the game state.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class NEXTBronze : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_ModifyOwnStrength(pData => pData.GameState.RezzedNEXTIce());

            Subroutine_EndTheRun();
        }
    }
}
