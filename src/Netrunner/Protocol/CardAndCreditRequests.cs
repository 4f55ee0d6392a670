/*
 * Decision requests that validate a client's answer: a credit payment split across sources, a
 * reordering of a fixed set of cards, and a sorting of cards into size-bounded groups. Each
 * IsSatisfiedBy rejects a response of the wrong type or with a null list, then checks it against
 * the request's own fields.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Protocol
{
    public class SelectCreditSourcesRequest : DecisionRequest
    {
        public int AmountToPay;
        public List<CreditSource> LegalSources;

        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not SelectCreditSourcesResponse cr || cr.ChosenSources == null)
            {
                return false;
            }

            // Negative amounts are refused first because they could offset an overdraw: 5 from a
            // source holding 2 plus -3 from another would otherwise still sum to 2.
            if (cr.ChosenSources.Any(s => s.Amount < 0))
            {
                return false;
            }

            if (cr.ChosenSources.Sum(s => s.Amount) != AmountToPay)
            {
                return false;
            }

            // Each source may not give more than the legal sources of the same kind (and card) hold between them
            foreach (var chosen in cr.ChosenSources)
            {
                // Sums every legal and every chosen amount of this entry's source, so one source
                // split over several entries is still capped. For example, card 7 holds 2 and is
                // chosen as 1 and as 2: taken is 3, which is above available 2, so the response
                // fails. A source absent from LegalSources has available 0.
                int available = LegalSources.Where(l => IsSameSource(l, chosen)).Sum(l => l.Amount);
                int taken = cr.ChosenSources.Where(c => IsSameSource(c, chosen)).Sum(c => c.Amount);
                if (taken > available)
                {
                    return false;
                }
            }

            return true;
        }

        static bool IsSameSource(CreditSource a, CreditSource b)
        {
            // Non-card sources match on type alone; card sources also need the same CardId.
            return a.Type == b.Type && (a.Type != CreditSourceType.Card || a.CardId == b.CardId);
        }

        public override string ToString()
        {
            return $"SelectCreditSourcesRequest: {AmountToPay} from " + string.Join(',', LegalSources.Select(s =>
                s.Amount + " " + (s.Type == CreditSourceType.Card ? s.CardId.ToString() : s.Type.ToString())));
        }
    }

    public class OrderCardsRequest : DecisionRequest
    {
        public List<int> CardIds;

        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not OrderCardsResponse ocr || ocr.OrderedCardIds == null)
            {
                return false;
            }

            // The sorted comparison makes this a permutation check that counts duplicates: for
            // CardIds 3,5 it accepts 5,3 and rejects 3,3.
            return ocr.OrderedCardIds.Count == CardIds.Count &&
                   ocr.OrderedCardIds.OrderBy(id => id).SequenceEqual(CardIds.OrderBy(id => id));
        }

        public override string ToString()
        {
            return "OrderCardsRequest: " + string.Join(',', CardIds.Select(c => c.ToString()));
        }
    }

    public class GroupCardsRequest : DecisionRequest
    {
        public List<int> CardIds;
        public List<int> MinCardsPerGroup;
        public List<int> MaxCardsPerGroup;
        public int MaxTotalCards;

        public override bool IsSatisfiedBy(DecisionResponse baseResponse, GameSession gameSession)
        {
            if (baseResponse is not GroupCardsResponse gr || gr.OrderedGroups == null)
            {
                return false;
            }

            // There is one group per MinCardsPerGroup entry. MaxCardsPerGroup must have at least
            // as many entries, because the loop indexes both.
            if (gr.OrderedGroups.Count != MinCardsPerGroup.Count)
            {
                return false;
            }

            for (int i = 0; i < gr.OrderedGroups.Count; i++)
            {
                var group = gr.OrderedGroups[i];
                if (group == null || group.Count < MinCardsPerGroup[i] || group.Count > MaxCardsPerGroup[i])
                {
                    return false;
                }
            }

            // Across all groups, an id may occur only as often as it does in CardIds. With CardIds
            // 4,4,9, grouping 4 twice passes, 9 twice fails, and an id not offered fails.
            var allGrouped = gr.OrderedGroups.SelectMany(g => g).ToList();
            if (allGrouped.Count > MaxTotalCards)
            {
                return false;
            }

            // Every grouped card must be one of the offered cards, and no card may be placed twice
            return allGrouped.Distinct().All(id => allGrouped.Count(i => i == id) <= CardIds.Count(i => i == id));
        }

        public override string ToString()
        {
            return "GroupCardsRequest: " + string.Join(',', CardIds.Select(c => c.ToString()));
        }
    }
}
