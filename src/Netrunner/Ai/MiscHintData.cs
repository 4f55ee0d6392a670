/*
 * Carries a game state plus two cards for a hint: an icebreaker with a piece of ice, or a source
 * card with its target.
 */
using Netrunner.Engine;

namespace Netrunner.Ai
{
    public class IcebreakerIceHintData : CardStrategyHintData
    {
        /// <summary>
        /// These are plain public fields, so either card can be reassigned after construction.
        /// </summary>
        public CardInstance IcebreakerCard;
        public CardInstance IceCard;

        public IcebreakerIceHintData(CGameState gameState, CardInstance icebreakerCard, CardInstance iceCard) : base(gameState)
        {
            IcebreakerCard = icebreakerCard;
            IceCard = iceCard;
        }
    }

    public class TargetCardHintData : CardStrategyHintData
    {
        public CardInstance SourceCard;
        public CardInstance TargetCard;

        public TargetCardHintData(CGameState gameState, CardInstance sourceCard, CardInstance targetCard) : base(gameState)
        {
            SourceCard = sourceCard;
            TargetCard = targetCard;
        }
    }
}
