/*
 * Card rules whose OnInstantiate registers no abilities at all.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6133
    public class TheSyndicateProfitoverPrinciple : CardRules
    {
        public override void OnInstantiate()
        {

        }
    }
}
