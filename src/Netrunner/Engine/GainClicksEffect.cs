/*
 * Holds three click effects: one adds clicks to a side's pool now, one records clicks lost this
 * turn, and one changes how many clicks a side is allotted next turn. Each picks the Corp or
 * Runner counter with a switch on the stored side. The one-argument constructors use an amount of
 * one.
 */
namespace Netrunner.Engine
{
    public class GainClicksEffect : RulesEffect
    {
        public GainClicksEffect(PlayerSide player) : this(player, 1) { }

        public GainClicksEffect(PlayerSide player, int amount)
        {
            mPlayer = player;
            mAmount = amount;
        }

        public override void OnActivate()
        {
            // Zero or negative amounts do nothing, not even a log entry.
            if (mAmount > 0)
            {
                mGameSession.PlayerLog.ClicksGained(mPlayer, mAmount, this);
                switch (mPlayer)
                {
                    case PlayerSide.Corporation: mGameSession.GameState.CorpClickPool += mAmount; break;
                    case PlayerSide.Runner: mGameSession.GameState.RunnerClickPool += mAmount; break;
                }
            }
        }

        private int mAmount;
        private PlayerSide mPlayer;
    }

    public class LoseClicksEffect : RulesEffect
    {
        public LoseClicksEffect(PlayerSide player) : this(player, 1) { }

        public LoseClicksEffect(PlayerSide player, int amount)
        {
            if (mAmount < amount)
            {
                mPlayer = player;
                mAmount = amount;
            }
        }

        public override void OnActivate()
        {
            var gameState = mGameSession.GameState;

            // Loss is capped at the clicks left: with 1 remaining and an amount of 2, only 1 is
            // lost and logged.
            int lostAmount = System.Math.Min(gameState.GetRemainingClicks(mPlayer), mAmount);
            if (lostAmount > 0)
            {
                mGameSession.PlayerLog.ClicksLost(mPlayer, lostAmount, this);
                switch (mPlayer)
                {
                    // The loss goes into a separate lost-clicks counter rather than being
                    // subtracted from the click pool.
                    case PlayerSide.Corporation: gameState.CorpClicksLost += lostAmount; break;
                    case PlayerSide.Runner: gameState.RunnerClicksLost += lostAmount; break;
                }
            }
        }

        private int mAmount;
        private PlayerSide mPlayer;
    }

    public class ModifyClicksAllottedNextTurnEffect : RulesEffect
    {
        public ModifyClicksAllottedNextTurnEffect( PlayerSide player, int amount )
        {
            mPlayer = player;
            mAmount = amount;
        }

        public override void OnActivate()
        {
            switch ( mPlayer )
            {
                // Adds to the running modifier, so several of these effects in one turn stack, and
                // a negative amount reduces next turn's clicks.
                case PlayerSide.Corporation: mGameSession.GameState.CorpModifyAllottedClicksNextTurn += mAmount; break;
                case PlayerSide.Runner: mGameSession.GameState.RunnerModifyAllottedClicksNextTurn += mAmount; break;
            }
        }

        private int mAmount;
        private PlayerSide mPlayer;
    }
}
