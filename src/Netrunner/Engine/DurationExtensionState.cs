/*
 * Keeps effects that match a predicate from being removed along with another rules scope, for as
 * long as its own extended scope stays active.
 */
using System;

namespace Netrunner.Engine
{
    public class DurationExtensionState : StateEffect
    {
        RulesScope mExtendedScope;
        Func<StateEffect, bool> mExtendPredicate;
        public DurationExtensionState(RulesScope extendedScope, Func<StateEffect, bool> extendPredicate)
        {
            mExtendedScope = extendedScope;
            mExtendPredicate = extendPredicate;
        }

        public override bool PreventsScopeRemoval(RulesScope scopeBeingRemoved, StateEffect effectCandidate)
        {
            // Removing the extended scope itself is never blocked, so the extension ends with that
            // scope; otherwise the predicate decides per candidate effect.
            return scopeBeingRemoved != mExtendedScope
                && GameState.IsScopeActive(mExtendedScope)
                && mExtendPredicate(effectCandidate);
        }
    }
}
