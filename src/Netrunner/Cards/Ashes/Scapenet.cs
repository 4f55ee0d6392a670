/*
 * Playable only if the runner had a successful run last turn. It starts a base-7 trace; if the
 * corporation wins, it picks one chip or virtual card in the runner's rig, which is removed from
 * the game.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Scapenet : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition((AbilityInvocationData data) => data.GameState.LastTurnHistory.SuccessfulRun());
            // The generator method is passed in, so the trace builds its result trigger from it.
            AddPlayAbility().Instruction().Effects((data) => new TraceEffect(7, data, GenerateScapenetTraceTrigger));
        }

        Ability GenerateScapenetTraceTrigger()
        {
            // The trigger fires once and needs a strictly greater corporation strength, so a tie
            // leaves the rig unharmed.
            return CardDefinitionUtilities.Targets_CorpPicksOneOf(CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce)
                .TriggerCondition(traceData => traceData.TriggerParameters.CorpTraceStrength > traceData.TriggerParameters.RunnerTraceStrength)
                .Instruction(), data => data.GameState.Rig.Where(ci => ci.GetFinalSubtypes().Contains(Subtype.Chip) || ci.GetFinalSubtypes().Contains(Subtype.Virtual))).Effects(data => MoveCardsEffect.CreateRemoveFromGame(data.GetTarget()));
        }
    }
}
