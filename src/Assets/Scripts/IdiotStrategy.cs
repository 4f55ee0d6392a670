/*
 * Answers engine decision requests with random choices drawn from the shared seeded generator in
 * CapriceRandomExtensions, much like CapriceStrategy but with narrower handling. Weighted card
 * choices restart from scratch until the minimum sum is reached, and numeric choices ignore
 * exclusions. Subroutine selection is answered only for a single card. Any other case, including
 * GroupCardsRequest, falls through to the final throw.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class IdiotStrategy : IStrategy
{
    CardDatabase mCardDatabase;
    GameSession mGameSession;

    public IdiotStrategy(CardDatabase db, GameSession gameSession)
    {
        mCardDatabase = db;
        mGameSession = gameSession;
    }

    public DecisionResponse GetResponse(DecisionRequest req)
    {
        if (req is AvailableActionsRequest)
        {
            AvailableActionsRequest aar = req as AvailableActionsRequest;
            return new AvailableActionsResponse
            {
                ChosenAction = aar.Actions.Where(aa => aa.Type != PlayerActionType.Wish).ToList().RandomEntry()
            };
        }
        else if (req is SelectSimpleOptionRequest)
        {
            SelectSimpleOptionRequest simpleOptReq = req as SelectSimpleOptionRequest;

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
            // The count is drawn from MinToChoose..MaxToChoose and capped by the number of
            // options; AllowDuplicates is not consulted, so cards are never repeated.
            if (chooseCardsReq.Constraints == null || chooseCardsReq.Constraints.Count == 0)
            {
                return new ChooseCardsResponse()
                {
                    ChosenCards = chooseCardsReq.OptionIds.RandomUniqueList(chooseCardsReq.MinToChoose, chooseCardsReq.MaxToChoose)
                };
            }

            // Only the first constraint is used, and its Weights are indexed in parallel with
            // OptionIds.
            int minSum = chooseCardsReq.Constraints[0].MinimumSum;
            int maxSum = chooseCardsReq.Constraints[0].MaximumSum;

            int totalWeight = 0;
            List<int> candidateIndices = Enumerable.Range(0, chooseCardsReq.Constraints[0].Weights.Count).ToList();
            ChooseCardsResponse chosen = new ChooseCardsResponse
            {
                ChosenCards = new List<int>()
            };

            // Options are drawn without replacement, and one that would exceed maxSum is skipped.
            // When candidates run out below minSum, the selection is cleared and drawing starts
            // over, so the loop keeps retrying until one sequence lands in range. With weights
            // [4,4,1] and min and max both 5, drawing 4, then 4 (skipped), then 1 ends at 5.
            while (totalWeight < minSum)
            {
                if (candidateIndices.Count == 0)
                {
                    totalWeight = 0;
                    chosen.ChosenCards.Clear();
                    candidateIndices = Enumerable.Range(0, chooseCardsReq.Constraints[0].Weights.Count).ToList();
                }
                int index = candidateIndices.RandomEntry();
                candidateIndices.Remove(index);
                int indexWeight = chooseCardsReq.Constraints[0].Weights[index];

                if (totalWeight + indexWeight <= maxSum)
                {
                    totalWeight += indexWeight;
                    chosen.ChosenCards.Add(chooseCardsReq.OptionIds[index]);
                }
            }
            return chosen;
        }
        else if (req is JackOutOrContinueDecisionRequest)
        {
            return new JackOutOrContinueDecisionResponse()
            {
                Choice = CapriceRandomExtensions.mRng.Next(2) == 0 ? JackOutDecision.Continue : JackOutDecision.JackOut
            };
        }
        else if (req is NumericDecisionRequest)
        {
            NumericDecisionRequest numericReq = req as NumericDecisionRequest;
            // Uniform over Minimum..Maximum inclusive, with no check of exclusions.
            return new NumericDecisionResponse
            {
                Value = CapriceRandomExtensions.mRng.Next(numericReq.Minimum, numericReq.Maximum + 1)
            };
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
            NextAccessChoiceType accessType = chooseAccessReq.AvailableTypes.RandomEntry();
            // The card id stays -1 unless the drawn access kind is KnownCard.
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
        else if (req is SelectCreditSourcesRequest)
        {
            SelectCreditSourcesRequest selectCreditsReq = req as SelectCreditSourcesRequest;

            // Same deterministic priority-order payment as CapriceStrategy.
            return CapriceCreditSourceHelper.BuildResponse(selectCreditsReq);
        }
        else if (req is SelectSubroutinesRequest)
        {
            SelectSubroutinesRequest subs = req as SelectSubroutinesRequest;
            
            // currently only supports exactly 1 card
            if (subs.Cards.Count == 1)
            {
                // The count is drawn from Minimum..Maximum and capped by the card's option count;
                // any other card count falls through to the throw below.
                List<int> chosenSubs = subs.OptionsPerCard.Single().RandomUniqueList(subs.Minimum, subs.Maximum);
                return SelectSubroutinesResponse.FromRequestAndSubList(subs, chosenSubs);
            }
        }
        else if (req is SelectCardNameRequest)
        {
            SelectCardNameRequest scnr = req as SelectCardNameRequest;

            // A None restriction accepts every type; prohibited titles are dropped and duplicates
            // removed before one is drawn.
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

        // Reached by unmatched request types and by subroutine requests that span more than one
        // card.
        throw new System.Exception("Didn't handle " + req);
    }
}
