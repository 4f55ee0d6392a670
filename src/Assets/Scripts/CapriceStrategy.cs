/*
 * Answers every engine decision request with a random choice that stays within the request's
 * limits. It draws all randomness from the shared seeded generator in CapriceRandomExtensions, so
 * replaying the same sequence of requests repeats the same choices. GetResponse dispatches on the
 * runtime type of the request. It hands credit payment to CapriceCreditSourceHelper and card
 * grouping to CapriceGroupCardsHelper, and uses the CardDatabase given at construction for card
 * names. Because every branch draws from that one generator, the number of draws each branch makes
 * shifts every later choice, and any unmatched request type throws.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CapriceStrategy : IStrategy
{
    /// <summary>
    /// Read only by the card-name branch, which needs the full list of supported titles.
    /// </summary>
    CardDatabase mCardDatabase;

    public CapriceStrategy(CardDatabase db)
    {
        mCardDatabase = db;
    }

    public DecisionResponse GetResponse(DecisionRequest req)
    {
        if (req is AvailableActionsRequest)
        {
            AvailableActionsRequest aar = req as AvailableActionsRequest;
            // Wish actions are filtered out before the draw, so the request must offer at least
            // one other action; an empty filtered list makes RandomEntry index past the end.
            return new AvailableActionsResponse
            {
                ChosenAction = aar.Actions.Where(aa => aa.Type != PlayerActionType.Wish).ToList().RandomEntry()
            };
        }
        else if (req is SelectSimpleOptionRequest)
        {
            SelectSimpleOptionRequest simpleOptReq = req as SelectSimpleOptionRequest;

            // Only indices whose EnabledOptions flag is set can be picked, and EnabledOptions is
            // indexed in step with Options; exactly one index is returned.
            List<int> enabledIndices = new List<int>();
            for (int i = 0; i < simpleOptReq.Options.Count; i++)
            {
                if (simpleOptReq.EnabledOptions[i])
                {
                    enabledIndices.Add(i);
                }
            }

            return new SelectSimpleOptionResponse()
            {
                ChosenIndices = new List<int> { enabledIndices.RandomEntry() }
            };
        }
        else if (req is ChooseCardsRequest)
        {
            ChooseCardsRequest chooseCardsReq = req as ChooseCardsRequest;
            // Without a weight constraint, the count is drawn uniformly from MinToChoose to
            // MaxToChoose inclusive.
            if (chooseCardsReq.Constraints == null || chooseCardsReq.Constraints.Count == 0)
            {
                if (chooseCardsReq.AllowDuplicates)
                {
                    // The Count guard keeps RandomEntry from being called on an empty option list;
                    // with no options the response is simply empty.
                    return new ChooseCardsResponse()
                    {
                        ChosenCards = chooseCardsReq.OptionIds.Count > 0
                            ? chooseCardsReq.OptionIds.RandomNonUniqueList(chooseCardsReq.MinToChoose, chooseCardsReq.MaxToChoose)
                            : new List<int>()
                    };
                }
                else
                {
                    // RandomUniqueList stops when the options run out, so with 3 options and a
                    // range of 2 to 5 the drawn count may be 5 but at most 3 cards come back.
                    return new ChooseCardsResponse()
                    {
                        ChosenCards = chooseCardsReq.OptionIds.RandomUniqueList(chooseCardsReq.MinToChoose, chooseCardsReq.MaxToChoose)
                    };
                }
            }
            else
            {
                // Only the first constraint is consulted, and its Weights are indexed in parallel
                // with OptionIds.
                int minWeight = chooseCardsReq.Constraints[0].MinimumSum;
                int maxWeight = chooseCardsReq.Constraints[0].MaximumSum;

                int currentWeight = 0;
                List<int> remainingOptions = Enumerable.Range(0, chooseCardsReq.Constraints[0].Weights.Count).ToList();
                ChooseCardsResponse returnVal = new ChooseCardsResponse
                {
                    ChosenCards = new List<int>()
                };

                // Options are drawn without replacement, and one that would push the sum past
                // maxWeight is discarded, not retried. With weights [2,3,4], min 5 and max 6,
                // drawing 4 then 3 skips the 3 (sum 7), and a later 2 ends at 6. If options run
                // out first, the partial selection below the minimum is returned.
                while (currentWeight < minWeight && remainingOptions.Count > 0)
                {
                    int optionChoice = remainingOptions.RandomEntry();
                    remainingOptions.Remove(optionChoice);
                    int weight = chooseCardsReq.Constraints[0].Weights[optionChoice];

                    if (currentWeight + weight <= maxWeight)
                    {
                        currentWeight += weight;
                        returnVal.ChosenCards.Add(chooseCardsReq.OptionIds[optionChoice]);
                    }
                }
                return returnVal;
            }
        }
        else if (req is JackOutOrContinueDecisionRequest)
        {
            // A fair coin: a draw of 0 continues the run and 1 jacks out.
            return new JackOutOrContinueDecisionResponse()
            {
                Choice = CapriceRandomExtensions.mRng.Next(2) == 0 ? JackOutDecision.Continue : JackOutDecision.JackOut
            };
        }
        else if (req is NumericDecisionRequest)
        {
            NumericDecisionRequest numericReq = req as NumericDecisionRequest;
            List<NumericDecisionResponse> choices = new List<NumericDecisionResponse>();
            // Lists each allowed value in the inclusive range so excluded ones cannot be picked;
            // Minimum 0, Maximum 3 and Exclusions {1} give 0, 2 or 3.
            for (int i = numericReq.Minimum; i <= numericReq.Maximum; i++)
            {
                if (numericReq.Exclusions == null || !numericReq.Exclusions.Contains(i))
                {
                    choices.Add(new NumericDecisionResponse { Value = i });
                }
            }
            return choices.RandomEntry();
        }
        else if (req is SelectServerRequest)
        {
            SelectServerRequest selectServerReq = req as SelectServerRequest;
            return new SelectServerResponse
            {
                Choice = selectServerReq.OptionIds.RandomEntry()
            };
        }
        else if (req is ChooseNextAccessRequest)
        {
            ChooseNextAccessRequest chooseAccessReq = req as ChooseNextAccessRequest;

            // The access kind is drawn first, and a card id is drawn only for KnownCard, so the
            // other kinds send -1.
            NextAccessChoiceType accessType = chooseAccessReq.AvailableTypes.RandomEntry();
            int accessedCardId = -1;
            if (accessType == NextAccessChoiceType.KnownCard)
            {
                accessedCardId = chooseAccessReq.KnownCardIds.RandomEntry();
            }
            return new ChooseNextAccessResponse
            {
                ChoiceType = accessType,
                KnownCardId = accessedCardId
            };
        }
        else if(req is SelectCreditSourcesRequest)
        {
            SelectCreditSourcesRequest selectCreditsReq = req as SelectCreditSourcesRequest;

            // Payment involves no randomness; the helper spends sources in a fixed priority order.
            return CapriceCreditSourceHelper.BuildResponse(selectCreditsReq);
        }
        else if(req is SelectSubroutinesRequest)
        {
            SelectSubroutinesRequest subs = req as SelectSubroutinesRequest;
            // With a max break set, at most MaxBreaksFromSet ids may come from that set and the
            // rest must come from the card's other options.
            if(subs.MaxBreakSet != null)
            {
                Asserts.True(subs.Cards.Count == 1, "We don't have support for max break sets spread over multiple cards. I doubt this will ever happen");
                List<int> cappedIds = subs.MaxBreakSet.ToList();
                List<int> uncappedIds = subs.OptionsPerCard.Single().Except(cappedIds).ToList();
                List<int> remainingIds = subs.OptionsPerCard.Single().ToList();

                int maxFromCapped = subs.MaxBreaksFromSet;
                int maxBreaks = uncappedIds.Count + subs.MaxBreaksFromSet;
                // The target count ranges from Minimum up to every uncapped id plus the cap;
                // subs.Maximum is not consulted here.
                int remaining = CapriceRandomExtensions.RandomInclusive(subs.Minimum, maxBreaks);
                List<int> selected = new List<int>();

                // While cap budget remains, any remaining id can be drawn, and afterwards only
                // uncapped ones. With options {1,2,3,4}, set {1,2} and cap 1, drawing 2 first uses
                // up the cap, so later draws come only from {3,4}.
                while(remaining > 0 && (uncappedIds.Any() || maxFromCapped > 0))
                {
                    int idSelected = (maxFromCapped > 0 ? remainingIds : uncappedIds).RandomEntry();
                    remainingIds.Remove(idSelected);
                    if(cappedIds.Contains(idSelected))
                    {
                        maxFromCapped--;
                    }
                    // Removing the id from both lists keeps cappedIds and uncappedIds disjoint
                    // subsets of remainingIds, so no id is chosen twice.
                    cappedIds.Remove(idSelected);
                    uncappedIds.Remove(idSelected);
                    remaining--;
                    selected.Add(idSelected);
                }

                return SelectSubroutinesResponse.FromRequestAndSubList(subs, selected);
            }
            else
            {
                SelectSubroutinesResponse response = new SelectSubroutinesResponse
                {
                    ChosenCards = new List<int>(),
                    ChosenIndices = new List<int>()
                };

                // Flattens every card's options into (card, option) pairs and picks distinct pairs
                // across all cards, with the count in Minimum..Maximum capped by the number of
                // pairs; ChosenCards and ChosenIndices stay parallel.
                subs.Cards.SelectMany((card, i) =>
                {
                    return subs.OptionsPerCard[i].Select(option =>
                    {
                        return new { Card = card, Option = option };
                    });
                }).ToList().RandomUniqueList(subs.Minimum, subs.Maximum)
                .ForEach(cardOptionPair =>
                {
                    response.ChosenCards.Add(cardOptionPair.Card);
                    response.ChosenIndices.Add(cardOptionPair.Option);
                });

                return response;
            }
        }
        else if (req is SelectCardNameRequest)
        {
            SelectCardNameRequest scnr = req as SelectCardNameRequest;

            // A None restriction accepts every type; prohibited titles are dropped, and Distinct
            // gives each title one equal chance even when several entries share it.
            List<string> cardNames = mCardDatabase.GetSupportedCards()
                                                .Where(ci => scnr.CardTypeRestriction == CardType.None || scnr.CardTypeRestriction == ci.Type)
                                                .Where(ci => scnr.ProhibitedCardNames == null || !scnr.ProhibitedCardNames.Contains(ci.Title))
                                                .Select(ci => ci.Title)
                                                .Distinct()
                                                .ToList();

            return new SelectCardNameResponse
            {
                Name = cardNames.RandomEntry()
            };
        }
        else if(req is GroupCardsRequest)
        {
            GroupCardsRequest groupReq = req as GroupCardsRequest;
            return CapriceGroupCardsHelper.BuildResponse(groupReq);
        }
        // Any request type without a branch above ends here.
        throw new System.Exception("Didn't handle " + req);
    }
}
