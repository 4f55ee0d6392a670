/*
 * Ice with one end-the-run subroutine that gains 7 strength while no card in the rig has the
 * Fracter subtype.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Wraparound : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_ModifyOwnStrength(pData => NoFracters(pData.GameState) ? 7 : 0);

            Subroutine_EndTheRun();
        }

        private static bool NoFracters(CGameState gameState)
        {
            // An empty rig makes Any return false, so NoFracters is true and the +7 applies.
            return !gameState.Rig.Any(ci => ci.GetFinalSubtypes().Contains(Subtype.Fracter));
        }
    }
}
