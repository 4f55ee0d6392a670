/*
 * Playable only after a successful run last turn. It starts a trace with base strength 2 whose
 * one-shot result trigger lets the Corporation trash one piece of hardware.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class PowerGridOverload : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.LastTurnHistory.SuccessfulRun());
            AddPlayAbility().Instruction().Effects(data => new TraceEffect(2, data, GeneratePowerGridOverloadTraceTrigger));
        }

        private Ability GeneratePowerGridOverloadTraceTrigger()
        {
            // Hardware qualifies when its cost is at most the margin. With strengths 6 against 3,
            // cards costing 0 to 3 are valid. Ties never fire, so a margin of zero or less cannot
            // occur here.
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(data => data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength).Instruction().Targets_CorpPicksOneOf(data => data.GameState.Rig.Where(card => card.Info.Type == CardType.Hardware && !(card.Info.Cost > data.TriggerParameters.CorpTraceStrength - data.TriggerParameters.RunnerTraceStrength)).ToList()).Effects(data => new TrashEffect(data.GetTarget()));
        }
    }
}
