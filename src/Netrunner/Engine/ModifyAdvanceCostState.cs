/*
 * State effect that adjusts a card's advance cost by an amount computed per card. The amount comes
 * from a delegate given at construction. The delegate is fed the queried card, the owner card, the
 * source activation and the game state.
 */
using System;

namespace Netrunner.Engine
{
    public class ModifyAdvanceCostState : StateEffect
    {
        Func<PredicateData, int> mModifierFunc;
        public ModifyAdvanceCostState(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override int GetAdvanceCostModifier(CardInstance context)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = context,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            // The delegate's integer is returned with no clamping, so negative modifiers pass
            // through as they are.
            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            /// <summary>
            /// Holds the card whose advance cost is being queried, taken from the context argument.
            /// </summary>
            public CardInstance CardToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }
}
