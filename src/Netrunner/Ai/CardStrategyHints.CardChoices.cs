/*
 * Turns strategy-hint scores into concrete AI choices: the order of ranked actions, a set or
 * ordering of cards, a card type, which ICE to rez, which agenda to forfeit and which installed
 * card the Corporation returns to the grip. The card, order and type pickers share one scheme:
 * fetch hint results for a given For value, then take the top one by primary, secondary and
 * tertiary score. The ICE rez choice collects rez actions, builds a ranking record per candidate
 * ICE, then filters and sorts them. Prediction data (PredictedActionsHintData) lets that method
 * return null, while other data makes it fall back to the first available action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using EtrCertainty = Netrunner.Ai.StrategySubroutineSelector.EtrCertainty;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Keeps the order of rankedResponses and builds (action, label) pairs from it. A pair seen
        /// before is skipped, so the first position wins. The same action under two different
        /// labels is kept twice. Any ranked action missing from actionsToInclude is treated as an
        /// error.
        /// </summary>
        public static List<(AvailableActionModel, ActionPriorityLabel)> GetRankedActionsFromRankedResponses(CGameState gameState, List<AvailableActionModel> actionsToInclude, List<(AvailableActionsResponse, ActionPriorityLabel)> rankedResponses)
        {
            List<(AvailableActionModel, ActionPriorityLabel)> actionsInOrder = new List<(AvailableActionModel, ActionPriorityLabel)>();
          
            foreach ((AvailableActionsResponse, ActionPriorityLabel) orderedChoice in rankedResponses)
            {
                AvailableActionsResponse response = orderedChoice.Item1;
                var valueTuple = (response.ChosenAction, orderedChoice.Item2);
                if (actionsToInclude.Contains(response.ChosenAction))
                {
                    if (!actionsInOrder.Contains(valueTuple))
                        actionsInOrder.Add(valueTuple);
                } else
                {
                    // Both lists are logged before the throw so the mismatch can be traced from
                    // the log.
                    Utilities.Log("actionsToInclude: " + string.Join(", ", actionsToInclude.Select(ati => ati.GetAvailableActionString(gameState))));
                    Utilities.Log("rankedResponses: " + string.Join(", ", rankedResponses.Select(rr => rr.Item1.ChosenAction.GetAvailableActionString(gameState) + " for " + rr.Item2)));
                    throw new Exception("Ranked action " + response.ChosenAction.GetAvailableActionString(gameState) + " not found in actionsToInclude?");
                }
            }
            return actionsInOrder;
        }

        /// <summary>
        /// Returns null when no hint applies. Otherwise the highest PrimaryScore wins, with ties
        /// broken by SecondaryScore and then TertiaryScore. LINQ ordering is stable, so a full tie
        /// goes to the earliest result.
        /// </summary>
        public List<CardInstance> GetBestCardInstancesOrNull(CardStrategyHintData cardStrategyHintData)
        {
            List<HintResult> hintResults = GetHintResults(cardStrategyHintData, For.CardsChoice);
            if (hintResults.Count == 0)
                return null;

            return hintResults.OrderByDescending(adviceResult => adviceResult.PrimaryScore)
                    .ThenByDescending(adviceResult => adviceResult.SecondaryScore)
                    .ThenByDescending(adviceResult => adviceResult.TertiaryScore).First().CardInstances;
        }

        /// <summary>
        /// Same ranking as the card set choice, but the hints are asked For.OrderCards, so the
        /// returned list is itself the chosen order.
        /// </summary>
        public List<CardInstance> GetBestCardOrderOrNull(CardStrategyHintData cardStrategyHintData)
        {
            List<HintResult> hintResults = GetHintResults(cardStrategyHintData, For.OrderCards);
            if (hintResults.Count == 0)
                return null;

            return hintResults.OrderByDescending(adviceResult => adviceResult.PrimaryScore)
                    .ThenByDescending(adviceResult => adviceResult.SecondaryScore)
                    .ThenByDescending(adviceResult => adviceResult.TertiaryScore).First().CardInstances;
        }

        /// <summary>
        /// CardType.None signals that no hint offered advice.
        /// </summary>
        public CardType GetBestCardTypeOrNone(AbilityHintData abilityHintData)
        {
            List<HintResult> hintResults = GetHintResults(abilityHintData, For.CardTypeChoice);
            if (hintResults.Count == 0)
                return CardType.None;

            return hintResults.OrderByDescending(adviceResult => adviceResult.PrimaryScore)
                    .ThenByDescending(adviceResult => adviceResult.SecondaryScore)
                    .ThenByDescending(adviceResult => adviceResult.TertiaryScore).First().CardType;
        }

        AvailableActionModel GetBestICEToRez(AvailableActionsHintData data, SubroutineSynergy synergy = null)
        {
            CGameState gameState = data.GameState;
            // Exclude mode, used for predictions, may answer "rez nothing" with null. Include mode
            // must always yield an action.
            var mode = data is PredictedActionsHintData ? Null.Exclude : Null.Include;
            var anyFreeRez = false;
            var rezCandidates = new List<CardInstance>();
            var excludedOptions = new List<CardInstance>();
            foreach ((AvailableActionModel availableActionModel, Engine.AvailableAction availableAction) in data.AvailableActionTuples)
            {
                if (availableAction.Type == PlayerActionType.Rez)
                {
                    CardInstance ci = availableAction.Card1;
                    if (ci != null && ci.Info.Type == CardType.ICE)
                    {
                        // Rez actions flagged by IsActionExcluded are kept aside rather than
                        // dropped. They are used only in Include mode when no other candidate
                        // remains.
                        var list = IsActionExcluded(gameState, data.AvailableActionModels, availableActionModel, new HashSet<For>()) ? excludedOptions : rezCandidates;
                        list.Add(ci);
                        // A single cost-free rez switches the later ranking to the free-rez rule
                        // for every candidate.
                        if (availableAction.IgnoreAllCosts)
                            anyFreeRez = true;
                    }
                }
            }

            if (rezCandidates.Count == 0)
            {
                if (mode == Null.Exclude)
                    return null;
                rezCandidates = excludedOptions;
            }

            // Drops ICE hosting a Trojan unless IsKnownDisablerOfHostChildren holds for it. ICE
            // with no hosted cards passes, because the null-conditional result is not true.
            rezCandidates = rezCandidates.Where(ci => ci.HostChildren?.Any(c => c.GetFinalSubtypes().Contains(Subtype.Trojan)) != true || IsKnownDisablerOfHostChildren(ci)).ToList();

            // Scales server contents into the cost and score values. For example, contents worth 5
            // give an adjustment of 0.5, so a total cost of 4 becomes a CostValue of 3.5.
            double servProtectMult = 0.1;
            int corpCredits = gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation);
            var encountered = gameState.GetEncounteredIce();
            var encServer = encountered != null ? gameState.GetServerByCardInstance(encountered) : null;

            var rankables = rezCandidates.Select(ci =>
            {
                var printedCost = ci.Info.Cost;
                int rezCost = gameState.GetRezCost(ci).Credits;
                // In a prediction, the action model's credit modifier for this card is added to
                // the engine rez cost.
                var rezCostModifier = data is PredictedActionsHintData
                    ? data.AvailableActionModels.FirstOrDefault(a => a.Card1Id == ci.InstanceID)?.CreditCostModifier ?? 0
                    : 0;
                var totalCost = rezCost + rezCostModifier;
                var server = gameState.GetServerByCardInstance(ci);
                var contentsValue = GetServerContentsValue(gameState, server);
                var subroutineScores = ci.GetFinalSubroutineTextList().Select(s => StrategySubroutineSelector.GetAggregateSubroutineScore(gameState, s, StrategySubroutineSelector.EtrCertainty.Definite)).ToList();
                var scoreValue = subroutineScores.Sum(s => s.Item1);
                // With no synergy every subroutine counts as matching. Only the count of matches
                // is used later.
                var matchingEtrs = subroutineScores.Where(s => synergy == null || synergy.AcceptableEtrs.Contains(s.Item2)).OrderByDescending(s => s.Item1).ToList();

                var isInner = false;
                // The candidate is inner when it sits in the same server's ICE list as the
                // encountered ICE at a lower index. For example, with the encountered ICE at index
                // 2, a candidate at index 0 is inner.
                if (ci.IsInstalled() && encServer?.Ice.Contains(ci) == true && encServer.Ice.Contains(encountered))
                {
                    var encIndex = encServer.Ice.IndexOf(encountered);
                    var ciIndex = encServer.Ice.IndexOf(ci);
                    isInner = ciIndex >= 0 && ciIndex < encIndex;
                }

                var synergyMatch = false;
                if (synergy != null)
                {
                    var favouredSubtypeMatch = ci.GetFinalSubtypes().Intersect(synergy.FavouredSubtypes).Any();
                    var etrMatch = subroutineScores.Any(s => synergy.AcceptableEtrs.Contains(s.Item2));
                    // A synergy match needs both a favoured subtype and at least one acceptable
                    // ETR subroutine.
                    synergyMatch = favouredSubtypeMatch && etrMatch;
                }

                var contentsAdjustment = servProtectMult * contentsValue;
                var costValue = totalCost - contentsAdjustment;

                return new RankableICEToRez()
                {
                    Card = ci,
                    PrintedCost = printedCost,
                    RezCost = totalCost,
                    KnownToRunner = IsCardKnownToRunner(ci),
                    IsInner = isInner,
                    MatchingEtrs = matchingEtrs.Count,
                    SynergyMatch = synergyMatch,
                    ScoreValue = scoreValue - contentsAdjustment,
                    CostValue = costValue,
                    ContentsValue = contentsValue,
                    Value = costValue,
                    Expensive = (totalCost >= (0.3 * (corpCredits + 1)))
                };
            }).ToList();

            IOrderedEnumerable<RankableICEToRez> chosenRankeds;
            if (anyFreeRez)
            {
                // With a free rez, affordability is not checked. Only expensive or runner-known
                // ICE are kept, highest Value (adjusted cost) first.
                chosenRankeds = rankables.Where(x => x.Expensive || x.KnownToRunner).OrderByDescending(x => x.Value);
            } else
            {
                var affordable = rankables.Where(i =>
                {
                    var costs = gameState.GetRezCost(i.Card);
                    // The credit part of the cost is replaced with the adjusted RezCost before the
                    // payment check, so a prediction's cost modifier affects affordability.
                    costs.Credits = i.RezCost;
                    return gameState.CanPayCosts(i.Card, costs, SpendingType.Rez, PlayerSide.Corporation, null, null);
                }).ToList();
                if (affordable.Count == 0)
                {
                    if (mode == Null.Exclude)
                        return null;

                    //Need to return something, since there are availableActions
                    return data.AvailableActionModels.FirstOrDefault();
                }
                var rankablesToRez = affordable;
                // In prediction mode a rez is proposed only for inner ICE or, when a synergy is
                // given, a synergy match.
                if (mode == Null.Exclude)
                {
                    rankablesToRez = synergy == null
                        ? rankablesToRez.Where(i => i.IsInner).ToList()
                        : rankablesToRez.Where(i => i.IsInner || i.SynergyMatch).ToList();
                    if (!rankablesToRez.Any())
                    {
                        if (mode == Null.Exclude)
                            return null;

                        //Need to return something, since there are availableActions
                        return data.AvailableActionModels.FirstOrDefault();
                    }
                }
                // Sorts by synergy match first, then inner position, matching ETR count, adjusted
                // subroutine score and finally printed cost.
                chosenRankeds = rankablesToRez.OrderByDescending(x => x.SynergyMatch)
                             .ThenByDescending(x => x.IsInner)
                             .ThenByDescending(x => x.MatchingEtrs)
                             .ThenByDescending(x => x.ScoreValue)
                             .ThenByDescending(x => x.PrintedCost);
            }

            var sortedRankables = chosenRankeds.ToList();

            if (sortedRankables.Count > 0)
            {
                var best = sortedRankables.First();
                CardInstance bestCard = best.Card;

                // The winning card is mapped back to its action model by instance ID.
                var chosenAction = data.AvailableActionModels.First(a => a.Card1Id == bestCard.InstanceID);

                return chosenAction;
            }

            // Reached when the free-rez filter kept no ICE.
            if (mode == Null.Exclude)
                return null;

            //Need to return something, since there are availableActions
            return data.AvailableActionModels.FirstOrDefault();
        }

        /// <summary>
        /// An empty list throws unless allowNull is set. The first card, in list order, with a
        /// reason to forfeit is returned. Failing that, the card with the fewest agenda points is
        /// returned, or null when allowNull is set.
        /// </summary>
        public CardInstance GetBestAgendaToForfeit(CGameState gameState, List<CardInstance> cards, bool allowNull = false)
        {
            if (cards.Count == 0)
            {
                if (!allowNull)
                    throw new Exception("GetBestAgendaToForfeit called with empty card instance list?");

                return null;
            }

            foreach (CardInstance agendaInHand in cards)
            {
                if (IsGivenReasonToForfeit(gameState, agendaInHand))
                {
                    return agendaInHand;
                }
            }

            if (!allowNull)
                return cards.OrderBy(c => c.GetFinalAgendaPoints()).First();

            return null;
        }

        public CardInstance GetBestAgendaToForfeitOrNull(CGameState gameState, List<CardInstance> options)
        {
            return GetBestAgendaToForfeit(gameState, options, allowNull: true);
        }

        /// <summary>
        /// Supports only a Corporation choice among installed cards. Anything else throws
        /// NotImplementedException.
        /// </summary>
        public CardInstance GetBestCardToAddToGrip(CGameState gameState, List<CardInstance> cardInstances, PlayerSide choosingPlayer)
        {
            if (choosingPlayer != PlayerSide.Corporation)
                throw new NotImplementedException("No support for Runner choice yet");

            if (cardInstances.Any(c => !c.IsInstalled()))
                throw new NotImplementedException("No support for non-installed cards yet");

            CardInstance bestCard = cardInstances.OrderBy(c => GetCurrentScoreValue(gameState, c))  //Low fail chance vs no fail chance
                .ThenBy(c => c.GetSubroutineEncounterCount())                                       //Single use vs multi use
                .ThenByDescending(c => c.GetPrintedValue())                                         //High cost vs Low cost
                .ThenByDescending(c => GetBreakableSubroutines(c).Count)                            //Future proof: is it breakable?
                .First();

            // The sorted winner is looked up in the input list by InstanceID.
            return cardInstances.First(c => c.InstanceID == bestCard.InstanceID);
        }
    }
}
