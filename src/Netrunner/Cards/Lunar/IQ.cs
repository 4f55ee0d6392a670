/*
 * Ice whose cost increase and strength bonus both equal the HQ hand count, with an end-the-run
 * subroutine. For example, 4 cards in HQ add 4 to both.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class IQ : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive((card) => new ModifyCardCostState(
                (pData) => (pData.CardSource == pData.CardToModify) ? pData.GameState.HQ.Hand.Count : 0));

            StaticAbility_ModifyOwnStrength(pData => pData.GameState.HQ.Hand.Count);

            Subroutine_EndTheRun();	
        }
    }
}
