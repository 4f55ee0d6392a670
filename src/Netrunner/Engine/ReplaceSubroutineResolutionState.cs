/*
 * State effect that can substitute another ability when a subroutine resolves. A function given at
 * construction chooses the substitute. It is fed the subroutine, the owner card, the source
 * activation and the game state.
 */
using System;

namespace Netrunner.Engine
{
    public class ReplaceSubroutineResolutionState : StateEffect
    {
        Func<PredicateData, Ability> mReplacementFunc;
        public ReplaceSubroutineResolutionState(Func<PredicateData, Ability> replacementFunc)
        {
            mReplacementFunc = replacementFunc;
        }

        public override Ability GetReplacementSubroutine(Ability ability)
        {
            PredicateData pData = new PredicateData()
            {
                SubroutineToReplace = ability,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            // Whatever the function returns is handed back as is, including null or the same
            // subroutine it was given.
            return mReplacementFunc(pData);
        }

        public class PredicateData
        {
            /// <summary>
            /// The subroutine about to resolve, from the ability argument.
            /// </summary>
            public Ability SubroutineToReplace;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }
}
