/*
 * On install the card receives 4 power counters, and its barrier icebreaking ability is paid by
 * spending one of them.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class CerberusLadyH1 : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction_PlaceCountersOnThis(CounterType.Power, 4);

            StandardIcebreakingAbility(Costs.ONE_POWER_COUNTER, 2, Subtype.Barrier);
        }
    }
}
