/*
 * Gains one virus counter after each successful run on R&D, and a static ability adds 1 to
 * advancement costs once it holds enough counters.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.CreationAndControl
{
    public class Chakana : CardRules
    {
        public override void OnInstantiate()
        {
	        CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => data.GameState.CurrentServer is RnD), CounterType.Virus, 1);
	        // The threshold is at least 3 counters, so 2 counters add 0 and 5 counters still add
	        // only 1.
	        AddStaticAbility(card => new ModifyAdvanceCostState(data => data.CardSource.VirusCounters >= 3 ? 1 : 0));
        }
    }
}
