/*
 * Lets a card supply, per piece of ice, limits on how many subroutines can be broken from given
 * sets. The limits come from a generator function given at construction. On each call it builds a
 * data object from the ice, the owner card, the source activation and the game state.
 */
using System;
using System.Collections.Generic;

namespace Netrunner.Engine
{
    public class MaxSubBreaksFromSetState : StateEffect
    {
        Func<PredicateData, List<MaxSubBreaksFromSet>> mGeneratorFunc;
        public MaxSubBreaksFromSetState(Func<PredicateData, List<MaxSubBreaksFromSet>> generatorFunc)
        {
            mGeneratorFunc = generatorFunc;
        }

        public override List<MaxSubBreaksFromSet> GetMaxSubBreaksFromSet(CardInstance ice)
        {
            PredicateData pData = new PredicateData()
            {
                IceWithSubroutine = ice,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            // The generator's list is returned as built, so a null or empty list reaches the
            // caller unchanged.
            return mGeneratorFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance IceWithSubroutine;
            public CardInstance CardSource;
            /// <summary>
            /// Copied from the effect's AbilityActivationSource.
            /// </summary>
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }
}
