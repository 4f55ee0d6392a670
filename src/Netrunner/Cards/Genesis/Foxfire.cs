/*
 * The play ability starts a trace with base strength 7 and passes the method below as the callback
 * that builds its result trigger.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Foxfire : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Effects(data => new TraceEffect(7, data, GenerateFoxfireTraceTrigger));
        }

        /// <summary>
        /// Fires once on the trace result, and only when the Corporation's strength beats the
        /// Runner's, so ties fail. The Corporation then picks one rig card that is a virtual
        /// resource or has the Link subtype, and trashes it.
        /// </summary>
        private Ability GenerateFoxfireTraceTrigger()
        {
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(data => data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength).Instruction().Targets_CorpPicksOneOf(data => data.GameState.Rig.FindAll(ci => ci.IsVirtualResource || ci.GetFinalSubtypes().Contains(Subtype.Link))).Effects(data => new TrashEffect(data.GetTarget()));
        }
    }
}
