/*
 * Rules for a card whose OnInstantiate registers no abilities.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6131
    public class TheCatalystConventionBreaker : CardRules
    {
        public override void OnInstantiate()
        {
            
        }
    }
}
