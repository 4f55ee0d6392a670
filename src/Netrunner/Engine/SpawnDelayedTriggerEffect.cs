/*
 * Creates a delayed trigger when activated by calling the stored generator for a fresh ability,
 * tagging it with the creation data and the scope it lasts for, and adding it to the game state's
 * delayed trigger list.
 */
using System;

namespace Netrunner.Engine
{
    public class SpawnDelayedTriggerEffect : RulesEffect
    {
        private AbilityInvocationData mCreationData;
        private Func<Ability> mDelayedTriggerGenerator;
        private RulesScope mDuration;

        public SpawnDelayedTriggerEffect(RulesScope duration, AbilityInvocationData creationData, Func<Ability> delayedTriggerGenerator)
        {
            mCreationData = creationData;
            mDelayedTriggerGenerator = delayedTriggerGenerator;
            mDuration = duration;
        }

        public override void OnActivate()
        {
            Ability delayedAbility = mDelayedTriggerGenerator.Invoke();
            delayedAbility.DelayedTriggerCreationData = mCreationData;
            delayedAbility.DelayedTriggerDuration = mDuration;
            mGameSession.GameState.DelayedTriggers.Add(delayedAbility);
        }
    }
}
