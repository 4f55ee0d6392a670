/*
 * Defines ice whose only ability is one end-the-run subroutine.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class Rainbow : CardRules
    {
        public override void OnInstantiate()
        {
            Subroutine_EndTheRun();
        }
    }
}
