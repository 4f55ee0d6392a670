using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Ai
{
    /// <summary>
    /// Questions the AI asks of the game state that the engine does not answer directly.
    /// </summary>
    public static class AiEngineExtensions
    {
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
        {
            // Filters lazily, so the source is enumerated only when the result is.
            return source.Where(item => item != null);
        }

        /// <summary>
        /// A card that is not an icebreaker never matches. A card with the AI subtype matches any
        /// ice subtype. Barrier, code gate and sentry ice also accept fracters, decoders and
        /// killers respectively.
        /// </summary>
        public static bool IsIcebreakerFor(this CardInstance card, Subtype iceSubtype)
        {
            if (!card.IsIceBreaker)
            {
                return false;
            }

            var subtypes = card.GetFinalSubtypes();
            switch (iceSubtype)
            {
                case Subtype.Barrier:
                    return subtypes.Contains(Subtype.Fracter) || subtypes.Contains(Subtype.AI);
                case Subtype.CodeGate:
                    return subtypes.Contains(Subtype.Decoder) || subtypes.Contains(Subtype.AI);
                case Subtype.Sentry:
                    return subtypes.Contains(Subtype.Killer) || subtypes.Contains(Subtype.AI);
                default:
                    // Any other ice subtype can only be broken by an AI breaker.
                    return subtypes.Contains(Subtype.AI);
            }
        }

        // How much the rez cost of the card differs from its printed cost
        public static int CalculateRezCostModification(this CGameState gameState, CardInstance card, out Costs rezCost)
        {
            // A positive result means the rez costs more credits than printed, and a negative one
            // means it costs less. Example: printed cost 5 and rez cost 3 gives -2. Only the
            // credit part is compared, and the full cost is handed back through rezCost.
            rezCost = gameState.GetRezCost(card);
            return rezCost.Credits - card.Info.Cost;
        }

        // A card whose abilities are not live cannot act against the other side
        public static bool IsIncapacitated(this CGameState gameState, CardInstance card, CardInstanceZoneType zone, PlayerSide owner)
        {
            // Only cards belonging to owner can be reported incapacitated. Such a card counts when
            // it has left the given zone or is inactive. Cards of the other side always give
            // false.
            return card.Info.Side == owner && (card.Zone != zone || !card.IsActive);
        }

        // The Runner has no way to trash the card when accessing it
        public static bool IsUnableToTrash(this CGameState gameState, CardInstance card, CardInstanceZoneType zone, PlayerSide owner)
        {
            // Only owner's cards count. Such a card counts when it has left the given zone or has
            // no final trash cost. Cards of the other side always give false.
            return card.Info.Side == owner && (card.Zone != zone || card.GetFinalTrashCost() == null);
        }

        public static bool IsUnableToCreditPenalize(this CGameState gameState, CardInstance card, PlayerSide victim)
        {
            // True for the victim's own cards and for any inactive card.
            return card.Info.Side == victim || !card.IsActive;
        }
    }
}
