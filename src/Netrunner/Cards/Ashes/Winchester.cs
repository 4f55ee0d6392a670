/*
 * Sets up an ice with two trace subroutines and one extra subroutine that depends on where it is
 * installed. Each trace subroutine passes a factory to its TraceEffect. The factory builds a
 * fire-once delayed trigger on the trace result, which trashes a program or a Corp-chosen piece of
 * hardware.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Winchester : CardRules
    {

        /// <summary>
        /// Keeps at most one granted subroutine in step with the server: it grants a Trace 3
        /// end-the-run subroutine while Winchester is on HQ, and removes it once the ice is
        /// elsewhere.
        /// </summary>
        public override void DoHackySubroutineModification(CardInstance card)
        {
            bool onHQ = card.Server is HQ;
            // The zero-count check stops the trace subroutine from being granted again on every
            // call while the ice stays on HQ.
            if (onHQ && card.AddedSubroutines.Count == 0)
            {
                Ability traceAbility = CardDefinitionUtilities.Instruction_Trace(CreateIndependentSubroutineAbility().Description("Trace [3]– If successful, end the run."), 3,
                    data => new EndTheRunEffect());
                card.GrantSubroutine_New(traceAbility);
            }

            if (!onHQ && card.AddedSubroutines.Count == 1)
            {
                card.AddedSubroutines.RemoveAt(0);
            }
        }

        public override void OnInstantiate()
        {
            // Success needs the Corp's trace strength to be strictly greater, so a tie such as 4
            // against 4 does not trash.
            AddSubroutineAbility("Trace(4) - If successful, trash 1 installed program.").Instruction().Effects(data => new TraceEffect(4, data,
                () => CardDefinitionUtilities.Instruction_TargetAndTrashOneProgram(CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(
                    a => a.TriggerParameters.CorpTraceStrength > a.TriggerParameters.RunnerTraceStrength))));

            AddSubroutineAbility("Trace(3) - If successful, trash 1 installed piece of hardware.").Instruction().Effects(data => new TraceEffect(3, data,
                () => CardDefinitionUtilities.Targets_CorpPicksOneOf(CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(
                    a => a.TriggerParameters.CorpTraceStrength > a.TriggerParameters.RunnerTraceStrength).Instruction(),
                    b => b.GameState.Rig.Where(card => card.Info.Type == CardType.Hardware).ToList()).Effects(c => new[] { new TrashEffect(c.GetTarget()) })));
        }

    }

}
