/*
 * Two effects hand control to the session's rules interface when activated: one starts a trace at
 * a set strength with a freshly built triggered ability, the other starts a psi contest.
 */
using System;

namespace Netrunner.Engine
{
    public class TraceEffect : RulesEffect
    {
        private AbilityInvocationData mCreationData;
        private Func<Ability> mTraceTriggerGenerator;
        public int InitialTraceStrength;

        public TraceEffect(int initialTraceStrength, AbilityInvocationData creationData, Func<Ability> traceTriggerGenerator)
        {
            mCreationData = creationData;
            InitialTraceStrength = initialTraceStrength;
            mTraceTriggerGenerator = traceTriggerGenerator;
        }

        public override void OnActivate()
        {
            // The generator runs on every activation, so each trace gets its own ability instance.
            Ability traceTriggeredAbility = mTraceTriggerGenerator.Invoke();
            // The ability keeps the invocation data this effect was created with.
            traceTriggeredAbility.DelayedTriggerCreationData = mCreationData;
            mGameSession.RulesInterface.StartTrace(this, InitialTraceStrength, traceTriggeredAbility);
        }
    }

    public class PsiEffect : RulesEffect
    {
        public override void OnActivate()
        {
            mGameSession.RulesInterface.StartPsi(this);
        }
    }
}
