/*
 * Revealed while accessed, it offers an optional purge of virus counters when accessed, plus a
 * paid ability that trashes the card to purge them.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.OrderAndChaos
{
    public class CyberdexVirusSuite : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_RevealWhileAccessed();
            
            AddTriggeredAbility(EventTrigger.OnAccessed)
                .Instruction()
                .Optional()
                .Effects(data => new PurgeVirusCountersEffect());
            
            AddPaidAbility(Costs.TRASH)
                .Instruction()
                .Effects(data => new PurgeVirusCountersEffect());
        }
    }
}
