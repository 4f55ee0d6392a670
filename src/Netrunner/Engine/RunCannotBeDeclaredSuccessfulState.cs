/*
 * A state effect that stops a run from being declared successful whenever a predicate it is given
 * holds; the predicate sees the run, the card that owns this effect and the game state.
 */
using System;

namespace Netrunner.Engine
{
    public class RunCannotBeDeclaredSuccessfulState : StateEffect
    {
        Func<PredicateData, bool> mProhibitPredicate;
        public RunCannotBeDeclaredSuccessfulState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool CanRunBeDeclaredSuccessful(Run run)
        {
            // The predicate's result is negated, so true from the predicate means the run cannot
            // be declared successful.
            return !mProhibitPredicate(new PredicateData()
            {
                Run = run,
                CardSource = this.Owner,
                GameState = this.GameState
            });
        }

        public class PredicateData
        {
            public Run Run;
            public CardInstance CardSource;
            public CGameState GameState;
        }
    }
}
