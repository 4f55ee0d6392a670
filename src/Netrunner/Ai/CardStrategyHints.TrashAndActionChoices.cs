/*
 * Chooses which cards an AI player should trash or discard, and which action to take among
 * candidate actions. GetBestTrashChoice picks one card from a list, branching on the side that
 * owns the cards and the side doing the trashing. The multi-pick methods call it again and again
 * on a working copy, removing each pick so the next call sees only the remaining cards. The
 * request-based overload handles memory-freeing install trashes apart from this, by searching
 * subsets of card weights. The action methods wrap the game state and options into hint-data
 * objects and pass them to the class's generic ranking helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        // This function is for cards that can be chosen for both players via basic trash, generally "choose a card" there's a more specific one below...
        public CardInstance GetBestTrashChoice(CGameState gameState, List<CardInstance> cardInstances, PlayerSide trashingPlayer, bool allowNull = false, ChooseCardsRequestReason reason = ChooseCardsRequestReason.None, bool willBeRevealed = false)
        {
            // Works on a copy so the filtering and removals below never change the caller's list.
            // An empty list throws unless allowNull is set, in which case the result is null.
            var cardInstancesCopy = cardInstances.ToList();
            if (cardInstancesCopy.Count == 0)
            {
                if (!allowNull)
                {
                    throw new Exception("GetBestTrashChoice called with empty card instance list?");
                }
                return null;
            }

            CardInstance bestChoice = null;

            // The side of the first card decides the branch for the whole list.
            if (cardInstancesCopy[0].Info.Side == PlayerSide.Runner)
            {
                willBeRevealed = true; // Cards like Sneakdoor Beta allow you to choose face down cards (they become revealed once you trash)
            }

            // For an end-of-turn discard, the first card in list order that has a specific reason
            // to be discarded wins outright, before any side-specific ranking.
            if (reason == ChooseCardsRequestReason.EotDiscard)
            {
                bestChoice = cardInstancesCopy.FirstOrDefault(x => IsGivenReasonToDiscardEOT(gameState, x, trashingPlayer));
                if (bestChoice != null)
                {
                    return bestChoice;
                }
            }

            if (trashingPlayer == PlayerSide.Corporation)
            {
                if (cardInstancesCopy[0].Info.Side == PlayerSide.Runner)
                {
                    // Corporation trashing installed Runner rig cards: the highest current memory
                    // cost goes first, with ties broken by printed memory cost, then play cost,
                    // then LimitPerDeck.
                    if (cardInstancesCopy[0].Zone == CardInstanceZoneType.Rig)
                    {
                        // With face-down cards removed, a list holding only face-down cards gives
                        // a null choice through FirstOrDefault.
                        if (allowNull)
                        {
                            // cardInstancesCopy include faceup and face down
                            cardInstancesCopy = cardInstancesCopy.Where(card => (card.CardState == CardState.FaceUp)).ToList();
                        }
                        bestChoice = cardInstancesCopy.OrderByDescending(x => x.GetFinalMemoryCost()).ThenByDescending(x => x.Info.MemoryCost).ThenByDescending(x => x.Info.Cost).ThenByDescending(x => x.Info.LimitPerDeck).ThenByDescending(x => x.Info.LimitPerDeck).FirstOrDefault();
                    }
                    else
                    {
                        // Runner cards outside the rig: the card with the most clicks to reinstall
                        // goes first, then the highest play cost, then memory cost, then credit
                        // install cost. First() cannot fail because the list was checked as
                        // non-empty.
                        bestChoice = cardInstancesCopy.OrderByDescending(x => gameState.GetInstallRunnerCardCost(x).Clicks).ThenByDescending(x => x.Info.Cost).ThenByDescending(x => x.Info.MemoryCost).ThenByDescending(x => gameState.GetInstallRunnerCardCost(x).Credits).First();
                    }
                }
                else if (reason == ChooseCardsRequestReason.InstallTrash)
                {
                    // Install trash of Corporation cards: an obsolete installed card is picked
                    // first. Otherwise the cheapest non-agenda is picked, and the lowest
                    // LimitPerDeck is used only when every option is an agenda. With allowNull
                    // set, only an obsolete card is ever returned.
                    bestChoice = cardInstancesCopy.FirstOrDefault(x => IsInstalledCardObsolete(gameState, x));
                    if (bestChoice == null && !allowNull)
                    {
                        bestChoice = cardInstancesCopy.Where(x => x.Info.Type != CardType.Agenda).OrderBy(x => x.Info.Cost).FirstOrDefault();
                    }
                    if (bestChoice == null && !allowNull)
                    {
                        bestChoice = cardInstancesCopy.OrderBy(x => x.Info.LimitPerDeck).FirstOrDefault();
                    }
                }
                else
                {
                    // Any other Corporation trash of its own cards is declined when the choice is
                    // optional.
                    if (allowNull)
                    {
                        return null;
                    }

                    // Elimination loop: each round spares one card by removing it from the
                    // candidates, and the last card left is trashed. For example, with three
                    // cards, two rounds spare two cards and the third is returned.
                    var allAssetChoices = cardInstances.ToList();
                    while (allAssetChoices.Count > 1)
                    {
                        var chosenCard = allAssetChoices.First();
                        if (allAssetChoices.Any(x => x.IsRezzableType))
                        {
                            // While any candidate is of a rezzable type, the one with the highest
                            // LimitPerDeck is spared.
                            chosenCard = allAssetChoices.OrderByDescending(x => x.Info.LimitPerDeck).First();
                        }
                        else
                        {
                            // The context list is the HQ hand plus the cards already spared in
                            // earlier rounds, because the remaining candidates are excluded from
                            // it. A null answer spares the first candidate, so each round still
                            // shrinks the list.
                            var noRezApplicableAssetsSorted = GetBestNonAgendaCardToMoveToHQOrNull(gameState, allAssetChoices, willBeRevealed, gameState.HQ.Hand.Union(cardInstances).Except(allAssetChoices).ToList());
                            chosenCard = noRezApplicableAssetsSorted ?? chosenCard;
                        }

                        allAssetChoices.Remove(chosenCard);
                    }

                    bestChoice = allAssetChoices.FirstOrDefault();
                }
            }
            else if (trashingPlayer == PlayerSide.Runner)
            {
                if (cardInstancesCopy[0].Info.Side == PlayerSide.Corporation)
                {
                    // Runner trashing Corporation cards: the card with the highest
                    // KillPerformanceScore is picked.
                    bestChoice = cardInstancesCopy.OrderByDescending(KillPerformanceScore).FirstOrDefault();
                }
                else
                {
                    // Only when every card is of a rezzable type: a top-priority card is picked
                    // first. Otherwise the cheapest card is picked, ties going to higher
                    // KeepPriority from mPlayerSide's view and then lower LimitPerDeck.
                    if (cardInstancesCopy.All(x => x.IsRezzableType))
                    {
                        bestChoice = cardInstancesCopy.FirstOrDefault(IsTopPriorityCardForRunnerTrash);

                        if (bestChoice == null && !allowNull)
                        {
                            bestChoice = cardInstancesCopy.OrderBy(x => x.Info.Cost).ThenByDescending(x => KeepPriority(gameState, x, mPlayerSide)).ThenBy(x => x.Info.LimitPerDeck).FirstOrDefault();
                        }
                    }

                    if (bestChoice == null && !allowNull)
                    {
                        // Cards cached as worth keeping in hand are taken out of consideration.
                        foreach (var cachedCard in RunnerCachedCardsInHandWorthKeeping)
                        {
                            if (cardInstancesCopy.Contains(cachedCard))
                            {
                                cardInstancesCopy.Remove(cachedCard);
                            }
                        }

                        var cardConsidered = cardInstances;
                        // If the cached cards covered every option, the full original list is used
                        // instead, so a choice is still made.
                        if (cardInstancesCopy.Count > 0)
                        {
                            cardConsidered = cardInstancesCopy;
                        }
                        // The card with the highest GetBestNonAgendaCardScoreToRetainInHand score
                        // is picked.
                        bestChoice = cardConsidered.OrderByDescending(x => GetBestNonAgendaCardScoreToRetainInHand(gameState, x, mPlayerSide)).First();
                    }
                }
            }
            else
            {
                // Reached only when trashingPlayer is neither side.
                throw new Exception($"mPlayerSide should never be {mPlayerSide}");
            }

            // When a choice is required but no branch produced one, the first card of the original
            // list is returned.
            if (bestChoice == null && !allowNull)
            {
                return cardInstances[0];
            }

            return bestChoice;
        }

        public CardInstance GetBestTrashChoiceOrNull(CGameState gameState, List<CardInstance> cardInstances, PlayerSide trashingPlayer, ChooseCardsRequestReason reason = ChooseCardsRequestReason.None)
        {
            // willBeRevealed stays false here, though Runner-side lists still force it true inside
            // the call.
            return GetBestTrashChoice(gameState, cardInstances, trashingPlayer, true, reason);
        }

        public List<CardInstance> GetBestTrashChoices(CGameState gameState, List<CardInstance> cardInstances, PlayerSide trashingPlayer, int min, int max = -1, ChooseCardsRequestReason reason = ChooseCardsRequestReason.None)
        {
            // A negative max means exactly min cards. For example, min 2 and max -1 gives max 2.
            if (max < 0)
            {
                max = min;
            }
            if (max < min)
            {
                throw new Exception("GetBestTrashChoices requires max be equal to or greater than min");
            }
            var toPickThrough = new List<CardInstance>();
            // A min below 1 returns an empty list even when max would allow optional picks.
            if (min < 1)
            {
                return toPickThrough;
            }
            var cardInstancesCopy = cardInstances.ToList();
            if (cardInstancesCopy.Count < min)
            {
                throw new Exception("GetBestTrashChoices called with insufficient card instance list?");
            }

            // Must have at least min
            while (toPickThrough.Count < min)
            {
                // Forced picks never allow null. Removing each pick from the copy keeps the same
                // card from being chosen twice.
                var choice = GetBestTrashChoice(gameState, cardInstancesCopy, trashingPlayer, false, reason);
                cardInstancesCopy.Remove(choice);
                toPickThrough.Add(choice);
            }

            // We can have up to max
            var nextChoice = GetBestTrashChoiceOrNull(gameState, cardInstancesCopy, trashingPlayer, reason);
            // Optional picks stop at the first null answer or when max is reached. For example,
            // min 2 and max 4 gives two forced picks and up to two more.
            while (nextChoice != null && toPickThrough.Count < max)
            {
                cardInstancesCopy.Remove(nextChoice);
                toPickThrough.Add(nextChoice);
                nextChoice = GetBestTrashChoiceOrNull(gameState, cardInstancesCopy, trashingPlayer, reason);
            }

            // Done
            return toPickThrough;
        }

        public List<CardInstance> GetBestTrashChoices(CGameState gameState, ChooseCardsRequest chooseCardsRequest)
        {
            // Only install trashes that carry constraints take the memory-freeing path. Everything
            // else uses plain repeated picking.
            if (chooseCardsRequest.Reason != ChooseCardsRequestReason.InstallTrash || chooseCardsRequest.Constraints == null || chooseCardsRequest.Constraints.Count == 0)
            {
                return GetBestTrashChoices(gameState, gameState.GetInstanceListFromIds(chooseCardsRequest.OptionIds), chooseCardsRequest.DecidingPlayer, chooseCardsRequest.MinToChoose, chooseCardsRequest.MaxToChoose, chooseCardsRequest.Reason);
            }

            // Memory trash has conditions
            // For now, we can have only one category that the decision is grouped by because we're lazy to implement the data structures for multiple categories where we're looking at each combination of cards split by each constraint.
            if (chooseCardsRequest.Constraints.Count > 1 || chooseCardsRequest.AllowDuplicates || chooseCardsRequest.Constraints[0].Category != "Free up memory")
            {
                // Only a single "Free up memory" constraint without duplicates is supported. Any
                // other shape throws.
                throw new NotImplementedException($"Need to handle {chooseCardsRequest.Constraints[0].Category}");
            }

            var constraint = chooseCardsRequest.Constraints[0];
            // MinimumSum is the amount of memory that still has to be freed. Later steps count it
            // down.
            var muToFree = chooseCardsRequest.Constraints[0].MinimumSum;
            var trashCandidates = Array.Empty<(int cardId, int cardCost, int weight)>();
            var toTrashAnyways = Array.Empty<(int cardId, int cardCost, int weight)>();
            for (int idIndex = 0; idIndex < chooseCardsRequest.OptionIds.Count; idIndex++)
            {
                var cid = chooseCardsRequest.OptionIds[idIndex];
                var card = gameState.GetInstanceFromId(cid);
                // Weights line up by index with OptionIds.
                var weight = constraint.Weights[idIndex];
                var currChoice = (card.InstanceID, card.Info.Cost, weight);
                // While memory still needs freeing, an obsolete card is trashed outright and its
                // weight is subtracted. For example, a need of 2 and an obsolete card of weight 1
                // leaves 1. Every other card, and every card met after the need drops below 1,
                // becomes a candidate.
                if (muToFree < 1 || !IsInstalledCardObsolete(gameState, card))
                {
                    trashCandidates = trashCandidates.Append(currChoice).ToArray();
                }
                else
                {
                    muToFree -= weight;
                    toTrashAnyways = toTrashAnyways.Append(currChoice).ToArray();
                }
            }

            if (muToFree > 0)
            {
                // Every subset of the candidates is tried, so the cost grows exponentially with
                // the number of candidates. Subsets whose total weight meets the remaining need
                // are kept. The winner has the lowest total cost, then the fewest cards, then the
                // most weight. For example, with a need of 2 and candidates A (cost 3, weight 2),
                // B (cost 1, weight 1) and C (cost 1, weight 1), {B, C} wins at cost 2.
                var leastCostToTrash = trashCandidates.GetPowerSet().Select(combination => combination.ToList()).Where(combination =>
                    {
                        return combination.Sum(card => card.weight) >= muToFree;
                    })
                    .OrderBy(combination => combination.Sum(card => card.cardCost))
                    .ThenBy(combination => combination.Count)
                    .ThenByDescending(combination => combination.Sum(card => card.weight))
                    .FirstOrDefault();
                toTrashAnyways = toTrashAnyways.Concat(leastCostToTrash).ToArray();
            }

            // The selected ids are mapped back to card instances.
            return toTrashAnyways.Select(c => gameState.GetInstanceFromId(c.cardId)).ToList();
        }

        public List<CardInstance> GetBestCardsChoiceOrNull(CGameState gameState, List<CardInstance> cards, AbilityInvocationData abilityInvocationData, PlayerSide choosingPlayer, ChooseCardsRequestReason reason = ChooseCardsRequestReason.None, int minToChoose = 0, int maxToChoose = Int32.MaxValue)
        {
            CardInstance sourceCard = null;
            if (abilityInvocationData != null)
            {
                sourceCard = abilityInvocationData.SourceCard;
            }

            var hintData = new CardChoiceForAbilityHintData(gameState, cards, abilityInvocationData, minToChoose, maxToChoose, choosingPlayer);

            // Discard and install-trash reasons reuse the trash ranking. Other reasons go to the
            // ability hint logic.
            if (reason == ChooseCardsRequestReason.EotDiscard || reason == ChooseCardsRequestReason.InstallTrash)
            {
                var results = new List<CardInstance>();
                var cardsToConsider = new List<CardInstance>(cards);
                // Required picks pass allowNull false. If cards run out before minToChoose is met,
                // GetBestTrashChoice throws on the empty list.
                while (results.Count < minToChoose)
                {
                    var nextCard = GetBestTrashChoice(gameState, cardsToConsider, choosingPlayer, false, reason);
                    if (nextCard == null)
                    {
                        break;
                    }

                    results.Add(nextCard);
                    cardsToConsider.Remove(nextCard);
                }

                // Optional picks pass allowNull true. With the default maxToChoose of
                // Int32.MaxValue, the loop runs until a null answer, which includes the empty-list
                // case.
                while (results.Count < maxToChoose)
                {
                    var nextCard = GetBestTrashChoice(gameState, cardsToConsider, choosingPlayer, true, reason);
                    if (nextCard == null)
                    {
                        break;
                    }

                    results.Add(nextCard);
                    cardsToConsider.Remove(nextCard);
                }

                return results;
            }

            // Without a source card from the invocation data, no ability-based choice is made.
            if (sourceCard == null)
            {
                return null;
            }

            return GetBestCardInstancesOrNull(hintData);
        }

        public List<CardInstance> GetCardsThatCouldBeProvidedOnDemand(CGameState gameState)
        {
            var res = new List<CardInstance>();
            // Each active card adds its CardsOnDemand hint list to the result. The same card can
            // appear more than once.
            foreach (var card in gameState.ActiveCardInstances)
            {
                var cardHintData = new CardSpecificHintData(gameState, card);
                res.AddRange(GetSingleCardInstancesList(cardHintData, For.CardsOnDemand));
            }

            return res;
        }

        public AvailableActionModel GetBestTriggerAction(CGameState gameState, List<AvailableActionModel> legalOptions)
        {
            var hintData = new AvailableActionsHintData(gameState, legalOptions);
            // May return null when the helper finds no suitable trigger.
            return GetBestAvailableActionModelOrNull(hintData, For.SelectTrigger);
        }

        public AvailableActionModel GetBestUpgradeAction(CGameState gameState, List<AvailableActionModel> legalOptions)
        {
            var hintData =
                new AvailableActionsHintData(gameState, legalOptions);
            return GetBestAvailableActionModelOrNull(hintData, For.DefensiveAction);
        }

        public AvailableActionModel GetBestFloodRescueAction(CGameState gameState, List<AvailableActionModel> legalOptions)
        {
            var hintData =
                new AvailableActionsHintData(gameState, legalOptions);
            return GetBestAvailableActionModelOrNull(hintData, For.FloodRescue);
        }

        public QuantifiedAction GetBestAdditionalRunAccess(CGameState gameState, List<AvailableActionModel> legalOptions, Server server)
        {
            var hintData =
                new AvailableActionsServerHintData(gameState, legalOptions, server);
            // A QuantifiedAction pairs an action with a numeric value. The later draw logic reads
            // that value as a number of cards.
            return GetBestQuantifiedActionOrNull(hintData, For.AdditionalRunAccess);
        }

        public QuantifiedAction GetBestAdditionalRunPotential(CGameState gameState, List<AvailableActionModel> legalOptions, Server serverToRun)
        {
            var hintData =
                new AvailableActionsServerHintData(gameState, legalOptions, serverToRun);
            return GetBestQuantifiedActionOrNull(hintData, For.AdditionalRunPotential);
        }

        public QuantifiedAction GetBestRunAssistance(CGameState gameState, List<AvailableActionModel> legalOptions, Server server)
        {
            var hintData =
                new AvailableActionsServerHintData(gameState,  legalOptions, server);
            return GetBestQuantifiedActionOrNull(hintData, For.RunAssistance);
        }

        public AvailableActionModel GetBestActionInsteadOf(CGameState gameState, List<AvailableActionModel> possibleNewActions, List<(AvailableActionModel availableAction, ActionPriorityLabel priorityLabel)> oldActions)
        {
            var hintData = new AvailableActionsRankedActionsHintData(gameState, possibleNewActions, oldActions);
            return GetBestAvailableActionModelOrNull(hintData, For.ActionReplacement);
        }

        public AvailableActionModel GetBestCreditEconomyActionOrNull(CGameState gameState, List<AvailableActionModel> legalOptions)
        {
            var availableActionsHintData = new AvailableActionsHintData(gameState, legalOptions);
            return GetBestAvailableActionModelOrNull(availableActionsHintData, For.CreditEconomyAction);
        }

        public QuantifiedAction GetBestDrawEconomyAction(CGameState gameState, List<AvailableActionModel> legalOptions)
        {
            var availableActionsHintData = new AvailableActionsHintData(gameState, legalOptions);
            return GetBestQuantifiedActionOrNull(availableActionsHintData, For.CardEconomy);
        }

        public QuantifiedAction GetBestCardFilterAction(CGameState gameState, List<AvailableActionModel> legalOptions)
        {
            var availableActionsHintData = new AvailableActionsHintData(gameState, legalOptions);
            return GetBestQuantifiedActionOrNull(availableActionsHintData, For.CardFilter);
        }

        public AvailableActionModel GetBestDrawEconomyActionOrNull(CGameState gameState, List<AvailableActionModel> acceptableOptions, PlayerSide playerSide, Action<string> logFunc = null)
        {
            // Only the Corporation is handled. The Runner case throws at the end.
            if (playerSide == PlayerSide.Corporation)
            {
                var bestDrawEconomyAction = GetBestDrawEconomyAction(gameState, acceptableOptions);
                var currentScore = 1.0;
                // The basic draw baseline starts at 1 card, and each active card adds its
                // GetModificationToBasicDraw adjustment.
                foreach (var card in gameState.ActiveCardInstances) currentScore += GetModificationToBasicDraw(gameState, card, PlayerSide.Corporation);
                logFunc?.Invoke("Maybe could draw an economy card?");
                if (bestDrawEconomyAction != null)
                {
                    // Installing or playing a card uses one card from hand, so it counts as a card
                    // cost of 1.
                    var economyActionCardCost = bestDrawEconomyAction.Action.Type == PlayerActionType.InstallCorp ||
                                     bestDrawEconomyAction.Action.Type == PlayerActionType.PlayEventOrOp
                        ? 1
                        : 0;
                    // The value is truncated to whole cards drawn.
                    var economyActionCardsDrawn = (int)bestDrawEconomyAction.Value;
                    if (IsDrawEffectHelpfulRightNow(gameState, playerSide, economyActionCardsDrawn, GetActionCosts(gameState, bestDrawEconomyAction.Action).Clicks, economyActionCardCost))
                    {
                        logFunc?.Invoke($"Considering {bestDrawEconomyAction.Action.GetAvailableActionString(gameState)} as draw economy ({bestDrawEconomyAction.Value} net) compared to basic draw ({currentScore} net)");
                        // The economy action wins when its value beats the basic draw score, or
                        // ties it and is an install. For example, a baseline of 1.0 against a
                        // value of 2 picks the action, provided the draw is judged helpful.
                        if (bestDrawEconomyAction.Value > currentScore || (bestDrawEconomyAction.Action.Type == PlayerActionType.InstallCorp && bestDrawEconomyAction.Value == currentScore))
                        {
                            return bestDrawEconomyAction.Action;
                        }
                    }
                }

                // By position, these values are passed as cards drawn (curScore), clicks
                // (drawCount, 1) and card cost (sideTag, 0), the same order used in the earlier
                // call.
                var sideTag = 0;
                var drawCount = 1;
                // The score is truncated. For example, 1.5 becomes 1 card.
                var curScore = (int)currentScore;
                if (acceptableOptions.Any(aam => aam.Type == PlayerActionType.ClickToDraw) && IsDrawEffectHelpfulRightNow(gameState, PlayerSide.Corporation, curScore, drawCount, sideTag))
                {
                    // Click-to-draw is returned only when it is on offer and judged helpful.
                    // Otherwise the method returns null.
                    return acceptableOptions.FirstOrDefault(action => action.Type == PlayerActionType.ClickToDraw);
                }

                logFunc?.Invoke("But no I don't want to draw right now");
                return null;
            }

            throw new NotImplementedException("Not implemented for Runner yet");
        }

        public int GetBestCardAbilitySimpleOptionIndex(CGameState gameState, AbilityInvocationData abilityInvocationData, List<(int optionId, string option)> legalOptions)
        {
            CardInstance sourceCard = null;
            if (abilityInvocationData != null)
            {
                sourceCard = abilityInvocationData.SourceCard;
            }

            // Returns -1 when there is no source card. Otherwise GetBestSimpleIndex ranks the
            // option list.
            if (sourceCard == null)
            {
                return -1;
            }

            var hintData = new SimpleChoiceForAbilityHintData(gameState, legalOptions, abilityInvocationData);
            return GetBestSimpleIndex(hintData);
        }
    }
}
