/*
 * Forbids bypassing this ice alone, since the prohibition matches only when source and modified
 * card coincide, and adds one end-the-run subroutine.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class Guard: CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility((card) => new ProhibitBypassState((pData) => pData.CardSource == pData.CardToModify));
            // [Subroutine] End the run.
            Subroutine_EndTheRun();
        }
    }
}
