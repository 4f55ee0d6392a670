/*
 * Ice with a bioroid break cost of 1 and two identical Trace(4) subroutines. Both use the callback
 * below, which builds a one-shot result trigger. On a Corporation win, that trigger lets the
 * Corporation pick one installed program and move it to the Runner's stack.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Sherlock10 : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(1);
            AddSubroutineAbility("Trace(4) - If successful, add 1 installed program to the top of the Runner's stack.").Instruction().Effects(data => new TraceEffect(4, data, GenerateSherlockTraceTrigger));
            // Each subroutine starts its own trace, so each gets its own result trigger.
            AddSubroutineAbility("Trace(4) - If successful, add 1 installed program to the top of the Runner's stack.").Instruction().Effects(data => new TraceEffect(4, data, GenerateSherlockTraceTrigger));
        }

        private Ability GenerateSherlockTraceTrigger()
        {
            // Ties fail the strict comparison, leaving every program installed.
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(data => data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength).Instruction().
                Targets_CorpPicksOneOf(data => data.GameState.InstalledPrograms()).Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Stack, true));
        }
    }
}
