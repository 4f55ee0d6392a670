/*
 * Ice with three end-the-run subroutines that gains 4 strength while it is the last entry in its
 * server's Ice list, and gets 0 otherwise.
 */
using Netrunner.Engine;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class CurtainWall : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_ModifyOwnStrength(
                pData => pData.CardSource == pData.CardSource.Server.Ice.Last()
                    ? 4
                    : 0
           );

            Subroutine_EndTheRun();
            Subroutine_EndTheRun();
            Subroutine_EndTheRun();
        }
    }
}
