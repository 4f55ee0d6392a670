/*
 * State effect that can forbid rezzing a card. The decision comes from a predicate given at
 * construction. The predicate is fed the card to rez, the owner card, the source activation, the
 * game state and the timing engine. A true result prohibits the rez.
 */
using System;

namespace Netrunner.Engine
{
    public class ProhibitRezState : StateEffect
    {
        Func<PredicateData, bool> mProhibitPredicate;
        public ProhibitRezState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool ProhibitRez(CardInstance cardToRez)
        {
            PredicateData pData = new PredicateData()
            {
                CardToRez = cardToRez,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            };

            // The predicate's verdict is returned directly, with no null check on the card to rez.
            return mProhibitPredicate(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToRez;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
            /// <summary>
            /// Included here, unlike the bypass effect's data, so rez predicates can consult the
            /// timing engine.
            /// </summary>
            public TimingEngine TimingEngine;
        }
    }
}
