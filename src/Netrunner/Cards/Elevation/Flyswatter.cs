/*
 * Defines ice that purges virus counters when it is rezzed and has one End the run subroutine.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
    public class Flyswatter : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRez)
                .Instruction().Effects((_) => new PurgeVirusCountersEffect());

            Subroutine_EndTheRun();
        }
    }
}
