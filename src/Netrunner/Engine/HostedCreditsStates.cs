/*
 * Three state effects answer whether hosted credits can pay for a spending: by spending type
 * alone, for a specific card, or for a specific ability. Each wraps a predicate given at
 * construction. On each query it builds a fresh data object from the call arguments plus its owner
 * card, game state and timing engine, and returns the predicate's verdict.
 */
using System;

namespace Netrunner.Engine
{
    public class HostedCreditsCanPayForExpenditureState_TypeOnly : StateEffect
    {
        Func<PredicateData, bool> mPredicate;
        public HostedCreditsCanPayForExpenditureState_TypeOnly(Func<PredicateData, bool> predicate)
        {
            mPredicate = predicate;
        }

        /// <summary>
        /// Only the spending type is known here, so the predicate has no card or ability to
        /// inspect.
        /// </summary>
        public override bool CanPayForExpenditure_TypeOnly(SpendingType type)
        {
            return mPredicate(new PredicateData()
            {
                SpendingType = type,
                CardSource = this.Owner,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            });
        }

        /// <summary>
        /// Each effect declares its own nested data class, so a predicate sees only the fields that
        /// make sense for its kind of query.
        /// </summary>
        public class PredicateData
        {
            public SpendingType SpendingType;
            public CardInstance CardSource;
            public CGameState GameState;
            public TimingEngine TimingEngine;
        }
    }

    public class HostedCreditsCanPayForExpenditureState_Card : StateEffect
    {
        Func<PredicateData, bool> mPredicate;
        public HostedCreditsCanPayForExpenditureState_Card(Func<PredicateData, bool> predicate)
        {
            mPredicate = predicate;
        }

        public override bool CanPayForExpenditure_Card(SpendingType type, CardInstance target, Ability ability)
        {
            // A null target returns false without calling the predicate, so predicates for this
            // effect can assume a card to pay for.
            return target != null && mPredicate(new PredicateData()
            {
                SpendingType = type,
                CardToPayFor = target,
                AbilityToPayFor = ability,
                CardSource = this.Owner,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            });
        }

        public class PredicateData
        {
            public SpendingType SpendingType;
            public CardInstance CardToPayFor;
            /// <summary>
            /// The ability is passed through unchecked, unlike the target, so predicates should not
            /// assume it is set.
            /// </summary>
            public Ability AbilityToPayFor;
            public CardInstance CardSource;
            public CGameState GameState;
            public TimingEngine TimingEngine;
        }
    }

    public class HostedCreditsCanPayForExpenditureState_Ability : StateEffect
    {
        Func<PredicateData, bool> mPredicate;
        public HostedCreditsCanPayForExpenditureState_Ability(Func<PredicateData, bool> predicate)
        {
            mPredicate = predicate;
        }

        public override bool CanPayForExpenditure_Ability(SpendingType type, Ability ability)
        {
            // A null ability returns false before the predicate runs, mirroring the card variant's
            // null check on its target.
            return ability != null && mPredicate(new PredicateData()
            {
                SpendingType = type,
                AbilityToPayFor = ability,
                CardSource = this.Owner,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            });
        }

        public class PredicateData
        {
            public SpendingType SpendingType;
            public Ability AbilityToPayFor;
            public CardInstance CardSource;
            public CGameState GameState;
            public TimingEngine TimingEngine;
        }
    }
}
