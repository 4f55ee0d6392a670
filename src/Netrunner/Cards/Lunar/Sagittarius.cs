/*
 * Ice with one trace subroutine of base 2. On success, a newly built trigger runs two
 * Instruction_TargetAndTrashOneProgram steps in sequence.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    [IncompleteCardImplementation("Needs 5+ trace strength trigger broken out to separate trigger (which also requires support for multiple trace-associated trigger)")]
	public class Sagittarius : CardRules
    {
        public override void OnInstantiate()
        {
            // Each resolution creates a new Ability with a fresh AbilityId from IdGenerator.
            // Success needs CorpTraceStrength strictly above RunnerTraceStrength, so 3 against 2
            // succeeds and 2 against 2 fails.
            AddSubroutineAbility("Trace(2) – If successful, trash 1 program. If your trace strength is 5 or greater, trash 1 piece of program.")
                .Instruction()
                .Effects(data => new TraceEffect(2, data, () =>
                    new Ability()
                    {
                        AbilityType = AbilityType.Triggered,
                        Triggers = new EventTrigger[] { EventTrigger.OnTraceResult },
                        AbilityId = IdGenerator.GetNextId()
                    }.TriggerCondition(traceData => traceData.TriggerParameters.CorpTraceStrength > traceData.TriggerParameters.RunnerTraceStrength)
                    .Instruction_TargetAndTrashOneProgram()
                    .Instruction_TargetAndTrashOneProgram()
                  ));
        }

    }
}
