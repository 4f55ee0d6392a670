/*
 * State effect that can forbid breaking a given subroutine. The decision comes from a predicate
 * given at construction. The predicate sees the ice carrying the subroutine, the card whose
 * ability breaks it and the subroutine itself. It also gets the owner card, source activation and
 * game state. A true result prohibits that break.
 */
using System;

namespace Netrunner.Engine
{
    public class ProhibitSubroutineBreakState : StateEffect
    {
        Func<PredicateData, bool> mProhibitPredicate;
        public ProhibitSubroutineBreakState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool ProhibitSubroutineBreak(CardInstance ice, CardInstance icebreaker, Ability subroutineToBreak)
        {
            PredicateData pData = new PredicateData()
            {
                IceWithSubroutine = ice,
                CardWithBreakingAbility = icebreaker,
                SubroutineToBreak = subroutineToBreak,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            // The predicate's verdict is returned directly; none of the three arguments is checked
            // for null first.
            return mProhibitPredicate(pData);
        }

        public class PredicateData
        {
            public CardInstance IceWithSubroutine;
            /// <summary>
            /// The card whose ability is doing the breaking, from the icebreaker argument.
            /// </summary>
            public CardInstance CardWithBreakingAbility;
            /// <summary>
            /// The specific subroutine on the ice, so a predicate can block some subroutines while
            /// allowing others.
            /// </summary>
            public Ability SubroutineToBreak;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }
}
