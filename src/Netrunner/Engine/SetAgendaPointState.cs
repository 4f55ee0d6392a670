/*
 * A state effect whose function decides the agenda point value of a card for a scoring side.
 * GetAgendaPointSetValue passes the card, the side, this effect's owner, its activating ability
 * and the game state to that function in a PredicateData and returns the function's int?
 * unchanged, null included.
 */
using System;

namespace Netrunner.Engine
{
    public class SetAgendaPointState : StateEffect
    {
        Func<PredicateData, int?> mValueFunc;
        public SetAgendaPointState(Func<PredicateData, int?> valueFunc)
        {
            mValueFunc = valueFunc;
        }

        public override int? GetAgendaPointSetValue(CardInstance context, PlayerSide side)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = context,
                ScoringSide = side,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            return mValueFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToModify;
            public PlayerSide ScoringSide;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }
}
