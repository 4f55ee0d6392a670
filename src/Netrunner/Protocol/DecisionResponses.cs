/*
 * Response types a client returns for the engine's decision requests. Each extends the empty
 * DecisionResponse base and holds the player's choice as card ids, indices, a number, a name or an
 * enum value. Their ToString overrides give one-line log text, and most of them print a null list
 * as empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Protocol
{
    public class DecisionResponse
    {
    }

    public class AvailableActionsResponse : DecisionResponse
    {
        public AvailableActionModel ChosenAction;

        public override string ToString()
        {
            // The ?. leaves the type out when no action was chosen, so only the prefix is printed.
            return "AvailableActionsResponse: " + ChosenAction?.Type;
        }
    }

    public class ChooseCardsResponse : DecisionResponse
    {
        public List<int> ChosenCards;

        public override string ToString()
        {
            return "ChooseCardsResponse: " + string.Join(',', ChosenCards ?? new List<int>());
        }
    }

    public class NumericDecisionResponse : DecisionResponse
    {
        public int Value;

        public override string ToString()
        {
            return "NumericDecisionResponse: " + Value;
        }
    }

    public class SelectSimpleOptionResponse : DecisionResponse
    {
        public List<int> ChosenIndices;

        public override string ToString()
        {
            return "SelectSimpleOptionResponse: " + string.Join(',', ChosenIndices ?? new List<int>());
        }
    }

    public class SelectSubroutinesResponse : DecisionResponse
    {
        // One entry per chosen subroutine: ChosenIndices[i] is a subroutine index on the card ChosenCards[i]
        public List<int> ChosenIndices;
        public List<int> ChosenCards;

        public static SelectSubroutinesResponse FromRequestAndSubList(DecisionRequest request, List<int> subroutineIndices)
        {
            var subRequest = (SelectSubroutinesRequest)request;
            // Single() requires the request to cover exactly one card and throws otherwise; every
            // chosen index is then paired with that card.
            int card = subRequest.Cards.Single();

            // ToList copies the indices, so later changes to the caller's list do not reach the
            // response. For example, indices 0,2 on card 17 give ChosenIndices 0,2 and ChosenCards
            // 17,17.
            return new SelectSubroutinesResponse
            {
                ChosenIndices = subroutineIndices.ToList(),
                ChosenCards = subroutineIndices.Select(i => card).ToList()
            };
        }

        public override string ToString()
        {
            // Each index is printed with its paired card as a prefix, as in 17:0,17:2; an index
            // with no card at its position is printed bare.
            return "SelectSubroutinesResponse: " + string.Join(',', (ChosenIndices ?? new List<int>())
                .Select((index, i) => (ChosenCards != null && i < ChosenCards.Count ? ChosenCards[i] + ":" : "") + index));
        }
    }

    public class ChooseNextAccessResponse : DecisionResponse
    {
        public NextAccessChoiceType ChoiceType;
        public int KnownCardId;

        public override string ToString()
        {
            // Only a KnownCard choice appends KnownCardId, giving for example
            // "ChooseNextAccessResponse: KnownCard 12".
            return "ChooseNextAccessResponse: " + ChoiceType +
                   (ChoiceType == NextAccessChoiceType.KnownCard ? " " + KnownCardId : "");
        }
    }

    public class SelectServerResponse : DecisionResponse
    {
        public int Choice;

        public override string ToString()
        {
            return "SelectServerResponse: " + Choice;
        }
    }

    public class SelectCreditSourcesResponse : DecisionResponse
    {
        public List<CreditSource> ChosenSources;

        public override string ToString()
        {
            // Card sources print their card id and other sources their type name, for example "3
            // from 12".
            return "SelectCreditSourcesResponse: " + string.Join(',', (ChosenSources ?? new List<CreditSource>())
                .Select(s => s.Amount + " from " + (s.Type == CreditSourceType.Card ? s.CardId.ToString() : s.Type.ToString())));
        }
    }

    public class ChooseCardTypeResponse : DecisionResponse
    {
        public CardType Choice;

        public override string ToString()
        {
            return "ChooseCardTypeResponse: " + Choice;
        }
    }

    public class SelectCardNameResponse : DecisionResponse
    {
        public string Name;

        public override string ToString()
        {
            return "SelectCardNameResponse: " + Name;
        }
    }

    public class OrderCardsResponse : DecisionResponse
    {
        public List<int> OrderedCardIds;

        public override string ToString()
        {
            return "OrderCardsResponse: " + string.Join(',', OrderedCardIds ?? new List<int>());
        }
    }

    public class JackOutOrContinueDecisionResponse : DecisionResponse
    {
        public JackOutDecision Choice;

        public override string ToString()
        {
            return "JackOutOrContinueDecisionResponse: " + Choice;
        }
    }

    public class GroupCardsResponse : DecisionResponse
    {
        // One list of card ids per group, in the group order of the request; cards in no group are left out
        public List<List<int>> OrderedGroups;

        public override string ToString()
        {
            // Groups print in braces separated by semicolons, so three groups with an empty middle
            // one print as {1,2};{};{5}.
            return "GroupCardsResponse: " + string.Join(';', (OrderedGroups ?? new List<List<int>>())
                .Select(g => "{" + string.Join(',', g) + "}"));
        }
    }
}
