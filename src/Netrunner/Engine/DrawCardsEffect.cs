/*
 * Draws cards for one side, capped by any per-turn draw limit the game state reports. The cap is
 * worked out at activation time, so a modifier that raises the draw amount beforehand is still
 * held to the limit.
 */
using System;
using System.Linq;

namespace Netrunner.Engine
{
    public class DrawCardsEffect : RulesEffect
    {
        public DrawCardsEffect( PlayerSide player, int drawAmount )
        {
            mDrawAmount = drawAmount;
            mPlayer = player;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.DrawCards( mPlayer, CalculateRemainingDraws(), this );
        }

        /// <summary>
        /// Example: a limit of 2, one draw record this turn and a draw amount of 3 give min(3, 1) =
        /// 1. Once the records reach or pass the limit, the result is zero or negative.
        /// </summary>
        private int CalculateRemainingDraws()
        {
            var drawLimit = mGameSession.GameState.GetDrawLimitThisTurn( mPlayer );

            // if limited draws, apply them...
            if ( drawLimit != null )
            {
                var cardsDrawnThisTurn = mGameSession.GameState.TurnHistory.CountWhere<CardDrawRecord>();
                int remainingCardsThatCanBeDrawn = drawLimit.Value - cardsDrawnThisTurn;
                return Math.Min( mDrawAmount, remainingCardsThatCanBeDrawn );
            }
            // unlimited draws, return our amount...
            else
            {
                return mDrawAmount;
            }
        }

        public override bool WillChangeGameState()
        {
            // A zero or negative remaining count means nothing would be drawn.
            if ( CalculateRemainingDraws() <= 0 ) return false;
            // Corp will always be able to make a draw, but the Runner might be
            //  prevented (by ENVELOPE RECON)
            if (mPlayer == PlayerSide.Corporation)
            {
                return true;
            }
            else
            {
                return mGameSession.GameState.GetDrawPile( mPlayer ).Count > 0;
            }
        }

        public int mDrawAmount;
        public PlayerSide mPlayer;
    }
}
