/*
 * Sets up an ice that puts 1 virus counter on itself at each encounter and loses 1 strength per
 * counter; for example, 3 counters give −3. Its subroutine ends the run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Sandstone : CardRules
    {

        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnEncounter), CounterType.Virus, 1);
            StaticAbility_ModifyOwnStrength(pData => { return -pData.CardSource.VirusCounters; });
            Subroutine_EndTheRun();
        }
        
    }
}
