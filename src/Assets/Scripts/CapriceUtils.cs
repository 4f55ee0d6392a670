/*
 * Builds responses for two request kinds. Credit payment is deterministic: sources are spent
 * greedily in a fixed priority until the amount is covered. Card grouping fills groups in order,
 * drawing each group's size and members from the shared seeded generator and removing used cards
 * from the pool.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

public static class CapriceCreditSourceHelper
{
    public static SelectCreditSourcesResponse BuildResponse(SelectCreditSourcesRequest creds)
    {
        SelectCreditSourcesResponse returnVal = new SelectCreditSourcesResponse()
        {
            ChosenSources = new List<CreditSource>()
        };

        int remaining = creds.AmountToPay;
        // Lower rank is spent first: card credits, then temporary, bad publicity, pool, and any
        // other type last.
        int CreditSourceRank(CreditSource src)
        {
            switch (src.Type)
            {
                case CreditSourceType.Card: return 0;
                case CreditSourceType.Temp: return 1;
                case CreditSourceType.BadPublicity: return 2;
                case CreditSourceType.Pool: return 3;
                default: return 4;
            }
        }

        // Working copies, so decrementing Amount below leaves the request's own source objects
        // untouched.
        List<CreditSource> creditSources = creds.LegalSources.Select(src => new CreditSource()
        {
            Type = src.Type,
            CardId = src.CardId,
            Amount = src.Amount
        }).ToList();

        // Each pass takes the best-ranked source with credit left and uses as much of it as
        // needed. Paying 5 from Card 2 and Pool 10 yields Card 2, then Pool 3. OrderBy is stable,
        // so equal ranks keep LegalSources order.
        while (remaining > 0)
        {
            CreditSource src = creditSources.Where(src => src.Amount > 0)
                .OrderBy(CreditSourceRank)
                .FirstOrDefault();

            // Running out of credit before the amount is covered trips this assert.
            Asserts.True(src != null, $"Could not satisfy SelectCreditSourcesRequest. Remaining: {remaining}");

            int amount = System.Math.Min(remaining, src.Amount);
            returnVal.ChosenSources.Add(new CreditSource
            {
                Amount = amount,
                CardId = src.CardId,
                Type = src.Type
            });
            src.Amount -= amount;

            remaining -= amount;
        }

        return returnVal;
    }
}

public static class CapriceGroupCardsHelper
{
    public static GroupCardsResponse BuildResponse(GroupCardsRequest groupReq)
    {
        GroupCardsResponse returnVal = new GroupCardsResponse()
        {
            OrderedGroups = new List<List<int>>()
        };

        // Min and max lists must give one bound per group.
        int groupCount = groupReq.MinCardsPerGroup.Count;
        Asserts.True(groupCount == groupReq.MaxCardsPerGroup.Count, "Mismatched group count between min and max");

        List<int> cardIds = groupReq.CardIds.ToList();
        int numCardsInResp = 0;
        int maxTotalCards = groupReq.MaxTotalCards;
        for (int i = 0; i < groupCount; i++)
        {
            // Room left under MaxTotalCards after the earlier groups.
            int maxForThisGroup = maxTotalCards - numCardsInResp;
            if(maxForThisGroup <= 0 || cardIds.Count == 0)
            {
                // never put cards in this or any subsequent group
                returnVal.OrderedGroups.Add(new List<int>());
                continue;
            }


            bool lastGroup = i == groupCount - 1;
            // The size is capped by the cards left, the room left and this group's max, and the
            // min is lowered to fit the cap. The last group takes its full cap: 5 cards, maxes
            // [3,5] and group 0 taking 1 gives group 1 four cards.
            int maxThisGroup = System.Math.Min(cardIds.Count, System.Math.Min(maxForThisGroup, groupReq.MaxCardsPerGroup[i]));
            int minThisGroup = System.Math.Min(groupReq.MinCardsPerGroup[i], maxThisGroup);
            int inThisGroup = lastGroup ? maxThisGroup : CapriceRandomExtensions.RandomInclusive(minThisGroup, maxThisGroup);
            List<int> ids = cardIds.RandomUniqueList(inThisGroup);
            returnVal.OrderedGroups.Add(ids);

            numCardsInResp += inThisGroup;
            // Chosen ids leave the pool, so later groups draw only from cards not yet placed.
            foreach(int id in ids)
            {
                cardIds.Remove(id);
            }
        }

        return returnVal;
    }
}
