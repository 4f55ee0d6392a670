/*
 * Gains a virus counter after each successful run on a central server. It spends one counter to
 * give the encountered ice -1 strength.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6141
    public class Leech : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).AbilityCondition(data => data.GameState.CurrentServer is CentralServer)
            .Instruction().Effects(data => new MoveCounterEffect(1, CounterType.Virus, null, data.SourceCard));
            var b = AddPaidAbility(new Costs() { VirusCounters = 1 }).Description("The ice you are encountering gets -1 strength for the remainder of this encounter.");
            // The null check keeps this ability unusable outside an encounter, and the strength
            // change expires with the Encounter scope.
            b.AbilityCondition(data => data.GameState.EncounteredIce != null).Instruction().Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, -1, data.GameState.EncounteredIce));
        }
    }
}
