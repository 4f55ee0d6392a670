/*
 * State effect that decides whether a card may be rezzed by calling a supplied predicate. On each
 * query it bundles the card with this effect's owner, source ability, game state and timing
 * engine.
 */
using System;

namespace Netrunner.Engine
{
    public class AllowRezState : StateEffect
    {
        Func<PredicateData, bool> mAllowPredicate;
        public AllowRezState(Func<PredicateData, bool> allowPredicate)
        {
            mAllowPredicate = allowPredicate;
        }

        public override bool AllowRez(CardInstance cardToRez)
        {
            // Built fresh on each query, so it reflects the effect's current owner and state.
            PredicateData pData = new PredicateData()
            {
                CardToRez = cardToRez,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            };

            return mAllowPredicate(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToRez;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
            public TimingEngine TimingEngine;
        }
    }
}
