/*
 * State effect that stops any ice matched by its predicate from ending the run; CanEndTheRun
 * returns the predicate's negation.
 */
using System;

namespace Netrunner.Engine
{
    public class CannotEndTheRunState : StateEffect
    {
        Func<CardInstance, bool> mProhibitPredicate;
        public CannotEndTheRunState(Func<CardInstance, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool CanEndTheRun(CardInstance ice)
        {
            return !mProhibitPredicate(ice);
        }
    }
}
