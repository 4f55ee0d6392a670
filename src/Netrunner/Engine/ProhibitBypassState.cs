/*
 * State effect that can forbid bypassing a card. The decision comes from a predicate given at
 * construction. The predicate is fed the card to bypass, the owner card, the source activation and
 * the game state. A true result prohibits the bypass.
 */
using System;

namespace Netrunner.Engine
{
    public class ProhibitBypassState : StateEffect
    {
        Func<PredicateData, bool> mProhibitPredicate;
        public ProhibitBypassState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool ProhibitBypass(CardInstance cardToBypass)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = cardToBypass,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            // The predicate's result is returned directly; this effect adds no check of its own,
            // not even for a null card.
            return mProhibitPredicate(pData);
        }

        public class PredicateData
        {
            /// <summary>
            /// Despite its name, holds the card passed in as cardToBypass.
            /// </summary>
            public CardInstance CardToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }
}
