/*
 * Registers a tracer-subtype icebreaking ability with no server restriction, plus a standard pump
 * ability.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    internal class Gingerbread : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.Tracer);

            StandardPumpAbility(2, 3);
        }
    }
}
