/*
 * Gains a virus counter on each successful run against a central server. One hosted virus counter
 * can then be spent to give the rezzed ice being encountered -1 strength.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Datasucker : CardRules
    {
        public override void OnInstantiate()
        {
            // The condition reads the run's current server, so only central servers qualify.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => data.GameState.CurrentServer is CentralServer)
                .Instruction().Effects(data => new MoveCounterEffect(1, CounterType.Virus, null, data.SourceCard));
            
            // Requires an encounter in progress with rezzed ice. The strength change is scoped to
            // the Encounter, so repeated payments stack only within that encounter.
            var pa = AddPaidAbility(new Costs { VirusCounters = 1 }).Description("Rezzed piece of ice currently being encountered has -1 strength until the end of the encounter.")
                .AbilityCondition(data => data.GameState.EncounteredIce != null && data.GameState.EncounteredIce.CardState == CardState.Rezzed)
                .Instruction().Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, -1, data.GameState.EncounteredIce));
        }
    }
}
