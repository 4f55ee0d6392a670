/*
 * Ice with one trace subroutine of base 2. It attaches a newly built success trigger holding two
 * instructions, and each instruction has the Corp pick one installed hardware card from the Rig
 * and trash it.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Cards.Lunar
{
    [IncompleteCardImplementation("Needs 5+ trace strength trigger broken out to separate trigger (which also requires support for multiple trace-associated trigger)")]
	public class Taurus : CardRules
    {
        public override void OnInstantiate()
        {
            // Each target list filters the Rig to cards whose Info.Type is CardType.Hardware. The
            // trigger fires only when Corp trace strength is strictly above the Runner's, so a
            // trace of 2 against 2 trashes nothing.
            AddSubroutineAbility("Trace(2) – If successful, trash 1 piece of hardware. If your trace strength is 5 or greater, trash 1 piece of hardware.")
                .Instruction()
                .Effects(data => new TraceEffect(2, data, () =>
                  new Ability()
                  {
                      AbilityType = AbilityType.Triggered,
                      Triggers = new EventTrigger[] { EventTrigger.OnTraceResult },
                      AbilityId = IdGenerator.GetNextId()
                  }.TriggerCondition(traceData => traceData.TriggerParameters.CorpTraceStrength > traceData.TriggerParameters.RunnerTraceStrength)
                  .Instruction().Targets_CorpPicksOneOf(c => c.GameState.Rig.Where(card => card.Info.Type == CardType.Hardware).ToList()).Effects(d => new TrashEffect(d.GetTarget()))
                .Instruction().Targets_CorpPicksOneOf(e => e.GameState.Rig.Where(card => card.Info.Type == CardType.Hardware).ToList()).Effects(g => new TrashEffect(g.GetTarget()))));
        }
        
    }
}
