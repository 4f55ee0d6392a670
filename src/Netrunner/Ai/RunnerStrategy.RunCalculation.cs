/*
 * Plans the runner's actions for a run already under way, returning either a RunPath from a
 * breadth-first search or an empty RunPath when the run does not look worth searching. It first
 * tries to reuse the path stored for the attacked server in cardStrategyHints.RunnerPathCache.
 * Failing that, it works out what the runner must hold at breach (cards and credits) and a rough
 * budget for breaking ice the runner cannot identify, returning early when either cannot be met.
 * The surviving estimates become credit adjustments on the session returned by CreateCopy.
 * Baseline figures go into a RunValueCalculator that drives the search, and the result is cached
 * with its starting requirements.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Netrunner.Cards;

namespace Netrunner.Ai
{
    public partial class RunnerStrategy : IStrategy
    {
        /// <summary>
        /// Must be called while a run is in progress and before breach. logFunc may be null, in
        /// which case every logging step is skipped. progressFunc is passed straight to the search.
        /// requiredFinalActionType is passed to the value calculator.
        /// </summary>
        public static RunPath CalculateRun(GameSession session, 
                                            CardDatabase cardDatabase, 
                                            CardStrategyHints cardStrategyHints, 
                                            AiKnowledgeStream runnerKnowledgeStream, 
                                            Action<int, float> progressFunc, 
                                            RunCalculatorFlags runCalculatorFlags = default,
                                            PlayerActionType requiredFinalActionType = PlayerActionType.None,
                                            Action<string> logFunc = null)
        {
            // Preconditions: there must be a current run. It must not already be in a breach or
            // breach-replacement state, since breach planning below assumes the breach is still
            // ahead.
            if (session.TimingEngine.GetRunState() == RunState.None)
            {
                throw new Exception("CalculateRun was called for a session that is not in a run state");
            }
            if (session.TimingEngine.GetRunState() == RunState.Success_Breach || session.TimingEngine.GetRunState() == RunState.Success_BreachReplacement)
            {
                throw new Exception("CalculateRun was called for a session that has already breached (or breach replacement)");
            }

            // The trash budget and grip count read here are the runner's current resources. Both
            // the cache check and the breach save requirements are measured against them.
            Server attackedServer = session.GameState.CurrentServer;
            int availableTrashBudget = CardStrategyHints.GetRunTrashBudget(session.GameState);
            int availableGrip = session.GameState.GripCountForRevealOrTrash;

            // Cache entries are keyed by server instance ID and written at the end of this method.
            // Early-return empty paths are never cached. Any branch that does not return falls
            // through to a full recalculation.
            if(cardStrategyHints.RunnerPathCache.ContainsKey(attackedServer.InstanceID))
            {
                // A cached path carrying save requirements was planned for a runner short of cards
                // or credits.
                if (cardStrategyHints.RunnerPathCache[attackedServer.InstanceID].RequiredStartingTrashBudget > 0 ||
                    cardStrategyHints.RunnerPathCache[attackedServer.InstanceID].RequiredStartingGripCount > 0)

                {
                    // Reuse it only while the runner is still below either requirement, and only
                    // if the path is empty or its first response still satisfies the current
                    // request. Once the runner meets both requirements, the search runs again.
                    if (
                        (availableTrashBudget < cardStrategyHints.RunnerPathCache[attackedServer.InstanceID].RequiredStartingTrashBudget ||
                        availableGrip < cardStrategyHints.RunnerPathCache[attackedServer.InstanceID].RequiredStartingGripCount)
                        && (cardStrategyHints.RunnerPathCache[attackedServer.InstanceID].BFSNodes.Count < 1 || 
                        (cardStrategyHints.RunnerPathCache[attackedServer.InstanceID].BFSNodes.Count > 0 &&
                        session.GetCurrentRequest().IsSatisfiedBy(cardStrategyHints.RunnerPathCache[attackedServer.InstanceID].BFSNodes[0].Response, session)))
                            )
                    {
                        // The cached object is returned itself, not a copy.
                        return cardStrategyHints.RunnerPathCache[attackedServer.InstanceID];
                    }
                }
                else if(cardStrategyHints.RunnerPathCache[attackedServer.InstanceID].CardsRezzedThisTurn == session.GameState.TurnHistory.CountWhere<RezRecord>())
                {
                    var cachedRunPath = cardStrategyHints.RunnerPathCache[attackedServer.InstanceID];
                    // ValidateAndTrimPath gets the path's nodes together with the credit
                    // adjustments the path was searched under. If it fails, control drops to the
                    // recalculation log below.
                    if (CardStrategyHints.ValidateAndTrimPath(session, cachedRunPath.BFSNodes, out var _, cachedRunPath.ModificationToCorpCredits, cachedRunPath.ModificationToRunnerCredits))
                    {
                        // Both strings start empty and are filled only when logging is enabled.
                        string originalRunString = "";
                        string trimmedRunString = "";
                        if (logFunc != null)
                        {
                            List<string> actionTypesBeforeTrim = new List<string>();
                            foreach (var node in cachedRunPath.BFSNodes)
                            {
                                // Each node is rendered against its parent's session and its
                                // deciding player, joined with " > " into a readable action chain.
                                actionTypesBeforeTrim.Add(BreadthFirstSearch.GetResponseAsString(node.Response, node.Parent.Session, node.DecidingPlayer));
                            }
                            originalRunString = string.Join(" > ", actionTypesBeforeTrim);
                        }

                        if (logFunc != null)
                        {
                            List<string> actionTypesAfterTrim = new List<string>();
                            foreach (var node in cachedRunPath.BFSNodes)
                            {
                                actionTypesAfterTrim.Add(BreadthFirstSearch.GetResponseAsString(node.Response, node.Parent.Session, node.DecidingPlayer));
                            }
                            trimmedRunString = string.Join(" > ", actionTypesAfterTrim);
                            logFunc($"Using cached run path:\nOriginal: {originalRunString}\nTrimmed: {trimmedRunString}");
                        }

                        return cachedRunPath;
                    }
                }
                if (logFunc != null)
                {
                    logFunc($"Cached run path no longer suitable, recalculating ({(cardStrategyHints.RunPlanning.IsRunToTax ? "tax run" : "preferred run")}):");
                }
            }
            else
            {
                if (logFunc != null)
                {
                    logFunc($"Calculating run path ({(cardStrategyHints.RunPlanning.IsRunToTax ? "tax run" : "preferred run")}):");
                }
            }

            // Save requirements stay zero unless the runner falls short but run potential is high.
            // They are stored on the returned path and checked by the cache logic on later calls.
            int requiredStartingGripCount = 0;
            int requiredStartingTrashBudget = 0;

            int requiredExtraCardsAtBreach = 0;
            int requiredExtraCreditsAtBreach = 0;

            int requiredExtraCreditBudgetRequiredToGetLastUnknownIce = 0;

            // Breach requirements are computed when jacking out is not allowed or no ice remains
            // in the run, so the run will actually reach breach.
            if (!runCalculatorFlags.AllowJackOut || session.GameState.IceRemainingInRun <= 0)
            {
                // We only care about breaching if we aren't actually planning on jacking out on the first available nonexistent ice

                requiredExtraCardsAtBreach = cardStrategyHints.GetRequiredExtraCardsAtBreach(session.GameState, attackedServer);
                // The card shortfall is the requirement minus the grip, floored at zero. For
                // example, 5 cards needed with 3 in grip gives a shortfall of 2; with 6 in grip it
                // gives 0.
                int requiredExtraDrawBudget = Math.Max(0, requiredExtraCardsAtBreach - availableGrip);

                // Find a breachable card ree
                List<CardInstance> breachableCards = cardStrategyHints.GetPossibleCardsThatCouldBeAccessed(session.GameState, attackedServer, PlayerSide.Runner);
                // The credit requirement is set from the maximum trash cost only when no reachable
                // card is incapacitated by the corp, none is in R&D, and none is untrashable.
                // Otherwise it starts at zero before the active-card modifications.
                if (!breachableCards.Any(c => session.GameState.IsIncapacitated(c, c.Zone, PlayerSide.Corporation)))
                {
                    // Can't access any cards that are trashable by corp (e.g. hedge fund), no card draw needed!
                    if (!breachableCards.Any(c => c.Zone == CardInstanceZoneType.RnD || session.GameState.IsUnableToTrash(c, c.Zone, PlayerSide.Corporation)))
                    {
                        // Everything is trashable, what's the most expensive?
                        int maximumTrashCreditCostOfBreachableCards = cardStrategyHints.GetMaxTrashCreditCostThatCouldBeAccessed(session.GameState, attackedServer, PlayerSide.Runner);

                        // Corp ain't able to create more trash potential, so credits are simple
                        requiredExtraCreditsAtBreach = maximumTrashCreditCostOfBreachableCards;
                    }
                }
                // Modify with active cards
                foreach (var activeCard in session.GameState.ActiveCardInstances.Concat(session.GameState.GetInstalledCorpCards().Where(c => !session.GameState.IsUnableToCreditPenalize(c, PlayerSide.Runner))))
                {
                    // Adjustments come from all active cards plus installed corp cards that are
                    // not marked unable to credit-penalize the runner. Each one's contribution is
                    // summed.
                    requiredExtraCreditsAtBreach += cardStrategyHints.GetModificationToRequiredExtraCreditsAtBreach(session.GameState, activeCard, attackedServer);
                }

                // The credit shortfall is computed like the card shortfall. For example, requiring
                // 6 credits with a trash budget of 4 gives 2.
                int requiredExtraCreditBudget = Math.Max(0, requiredExtraCreditsAtBreach - availableTrashBudget);

                // Each missing card and each missing credit is counted against one click. With a
                // card shortfall of 2, a credit shortfall of 2 and 3 clicks left, the total of 4
                // exceeds 3 and the search is skipped.
                int clicksRemainingThisTurn = session.GameState.GetRemainingClicks(PlayerSide.Runner);
                if (requiredExtraDrawBudget + requiredExtraCreditBudget > clicksRemainingThisTurn)
                {
                    if (logFunc != null)
                    {
                        logFunc($"Breach save requirements not met ({availableGrip}/{requiredExtraCardsAtBreach} cards, {availableTrashBudget}/{requiredExtraCreditsAtBreach} credits). Skipping search.");
                    }
                    // An empty RunPath built from the current state signals that no run should be
                    // made. It is not cached.
                    return new RunPath(session.GameState);
                }
                else if(requiredExtraDrawBudget + requiredExtraCreditBudget > 0)
                {
                    // A partial shortfall is tolerated only when run potential is high. In that
                    // case the full requirements are recorded on the path so a later call can
                    // reuse it while the runner is still short.
                    if (cardStrategyHints.IsRunPotentialHigh())
                    {
                        requiredStartingGripCount = requiredExtraCardsAtBreach;
                        requiredStartingTrashBudget = requiredExtraCreditsAtBreach;
                        if (logFunc != null)
                        {
                            logFunc($"Meeting breach save requires additional ({requiredExtraDrawBudget}/{requiredExtraCardsAtBreach} cards, {requiredExtraCreditBudget}/{requiredExtraCreditsAtBreach} credits).");
                        }
                        // The targets are lowered to what the runner has now. For example, 5 cards
                        // needed with a shortfall of 2 leaves 3, the current grip.
                        requiredExtraCardsAtBreach -= requiredExtraDrawBudget;
                        requiredExtraCreditsAtBreach -= requiredExtraCreditBudget;

                        // The more credits we have the better no matter what, so just add this to our credit available
                        requiredExtraCreditBudgetRequiredToGetLastUnknownIce += requiredExtraCreditBudget;
                    }
                    else
                    {
                        if (logFunc != null)
                        {
                            logFunc($"Close to breach save requirements ({availableGrip}/{requiredExtraCardsAtBreach} cards, {availableTrashBudget}/{requiredExtraCreditsAtBreach} credits) but low potential. Skipping search.");
                        }
                        return new RunPath(session.GameState);
                    }
                }
                else
                {
                    if (logFunc != null)
                    {
                        logFunc($"Breach save requirements ({requiredExtraCardsAtBreach} cards, {requiredExtraCreditsAtBreach} credits) may be possible.");
                    }
                }
            }
            else
            {
                if (logFunc != null)
                {
                    logFunc($"No need to breach, so skipping credit and card save requirements.");
                }
            }

            // The corp adjustment stays at zero in this method. It is still range-checked and
            // passed to the search alongside the runner one.
            int modificationToCorpSimulationCredits = 0;
            int modificationToRunnerSimulationCredits = 0;

            modificationToRunnerSimulationCredits += requiredExtraCreditBudgetRequiredToGetLastUnknownIce;
            // IDs collected here are excluded through IsValidActionForRunBFS for both root and
            // non-root search actions. An empty set excludes nothing.
            HashSet<int> disabledActionCardIDs = new HashSet<int>();
            if (!runCalculatorFlags.AllowJackOut)
            {
                // Find ice we don't know metadata about
                List<CardInstance> allUnknownIce = attackedServer.Ice.Where(c => !c.CanBeSeenByPlayer(PlayerSide.Runner) && !runnerKnowledgeStream.IsCardKnown(c)).ToList();
                // Unknown ice is ice that is neither visible to the runner nor known through the
                // knowledge stream. Only when some exists is a break budget estimated.
                if (allUnknownIce.Count > 0)
                {
                    // This reason text is built up through the steps below. It is logged either
                    // when the estimate fails or once at the end of this block.
                    string failedToBreakIceReason = $"of the {attackedServer.Ice.Count} ice in server, there's {allUnknownIce.Count} unknown. ";
                    if (attackedServer.Ice.Count > allUnknownIce.Count)
                    {
                        failedToBreakIceReason += $"(known are {string.Join(", ", attackedServer.Ice.Where(c => c.CanBeSeenByPlayer(PlayerSide.Runner) || runnerKnowledgeStream.IsCardKnown(c)).Select(c => c.Info.Title).ToList())}) ";
                    }

                    // These are the first rig cards that break each main subtype, or null if the
                    // rig has none.
                    CardInstance currentBarrier = session.GameState.Rig.FirstOrDefault(c => c.IsIcebreakerFor(Subtype.Barrier));
                    CardInstance currentCodeGate = session.GameState.Rig.FirstOrDefault(c => c.IsIcebreakerFor(Subtype.CodeGate));
                    CardInstance currentSentry = session.GameState.Rig.FirstOrDefault(c => c.IsIcebreakerFor(Subtype.Sentry));

                    // The list is non-empty here, so First() is safe. It supplies the card against
                    // which the corp's available rez credits are measured.
                    int corpCreditsForRez = session.GameState.GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Rez, allUnknownIce.First());
                    // Rez cost modifications across all unknown ice are summed. Their out
                    // parameter is discarded.
                    int totalRezCostModification = allUnknownIce.Sum(c => session.GameState.CalculateRezCostModification(c, out var _));

                    failedToBreakIceReason += $"Corp has got {corpCreditsForRez} cred{(totalRezCostModification != 0 ? $" and total rez cost is modified by {totalRezCostModification}" : "")}. ";

                    // Here, we know the total actual rez cost.
                    // Re-distribute this evenly over the server's unknown units.

                    List<Subtype> possibleSubtypes = new List<Subtype>();
                    int iceCostGuess = 0;
                    int iceAdvancementsGuess = 0;

                    foreach (var unknownIce in allUnknownIce)
                    {
                        // Calculate and add a guess
                        List<int> possibleIceCosts = new List<int>();
                        // The subtypes of every candidate for every unknown ice are pooled into
                        // one list. A subtype counts as possibly present if any candidate has it.
                        foreach (var possibleIce in runnerKnowledgeStream.GetPossibleCards(unknownIce, session.GameState).Keys)
                        {
                            possibleSubtypes.AddRange(possibleIce.GetFinalSubtypes());
                            possibleIceCosts.Add(possibleIce.Info.Cost);
                        }

                        if (possibleIceCosts.Count == 1)
                        {
                            // All possible units have the same cost
                            iceCostGuess += possibleIceCosts[0];
                        }
                        else
                        {
                            // Over multiple possible units, take the median
                            possibleIceCosts.Sort();
                            // Index Count / 2 picks the middle cost, or the upper of the two
                            // middle costs when the count is even. For example, sorted costs [1,
                            // 3, 5, 8] give index 2 and a cost of 5.
                            iceCostGuess += possibleIceCosts[possibleIceCosts.Count / 2];
                        }

                        // Advancement tokens on the actual installed ice are used, since they can
                        // be counted without knowing the card.
                        iceAdvancementsGuess += unknownIce.AdvancementTokens;
                    }

                    // The corp can spend at most its credits minus the total rez modification,
                    // capped by the guessed total cost and floored at 0. For example, 7 credits
                    // with a modification of -1 gives 8, which is capped to a guess of 6, giving
                    // 6.
                    int bigIceCost = Math.Clamp(corpCreditsForRez - totalRezCostModification, 0, iceCostGuess);
                    // This is the per-ice average using integer division. For example, 6 across 2
                    // unknown ice gives 3, while 7 across 2 also gives 3.
                    int guessIceCost = bigIceCost / allUnknownIce.Count;
                    int guessIceAdvancements = iceAdvancementsGuess / allUnknownIce.Count;

                    // A worked example: a guessed cost of 3 and 1 advancement gives ceil(0.6 * (3
                    // + 1.8 + 1)) = ceil(3.48) = 4. With 0 advancements it gives ceil(2.4) = 3.
                    int guessBreakIceCost = (int)Math.Ceiling(0.6d * (guessIceCost + 1.8d * guessIceAdvancements + 1d));

                    // These defaults hold when bigIceCost is 0. In that case no subtype is
                    // considered present, the breakers count as adequate, and the break cost is
                    // zeroed.
                    bool runnerHasRightIcebreakerInstalled = true;
                    bool serverHasBarrier = false, serverHasCodegate = false, serverHasSentry = false;
                    bool countOnBaseCreditPool = false;
                    if (bigIceCost > 0)
                    {
                        serverHasBarrier = possibleSubtypes.Contains(Subtype.Barrier);
                        serverHasCodegate = possibleSubtypes.Contains(Subtype.CodeGate);
                        serverHasSentry = possibleSubtypes.Contains(Subtype.Sentry);
                        // A missing breaker matters only for a subtype that some candidate ice
                        // could have.
                        runnerHasRightIcebreakerInstalled = (!serverHasBarrier || currentBarrier != null) &&
                                                                (!serverHasCodegate || currentCodeGate != null) &&
                                                                (!serverHasSentry || currentSentry != null);

                        if (!runnerHasRightIcebreakerInstalled)
                        {
                            // As a fallback check, the result is true when every unknown ice's own
                            // final subtypes are matched by at least one installed icebreaker.
                            // Either way the base credit pool is then added as a spending option
                            // below.
                            runnerHasRightIcebreakerInstalled = !allUnknownIce.Any(c => !session.GameState.InstalledIcebreakers().Any(breaker => c.GetFinalSubtypes().Any(subtype => breaker.IsIcebreakerFor(subtype))));
                            countOnBaseCreditPool = true;
                        }
                    }
                    else
                    {
                        guessBreakIceCost = 0;
                    }

                    // The break budget starts as the runner's base credit pool plus each active
                    // card's run-budget modification. If any breaker-specific pool is gathered
                    // below, that pool replaces this value.
                    int totalBreakIceCostExpenditure = session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);

                    // Reduce it by modifications
                    int allModifications = 0;
                    foreach (var activeInstance in session.GameState.ActiveCardInstances)
                    {
                        allModifications += cardStrategyHints.GetModificationToRunBudget(session.GameState, activeInstance, attackedServer);
                    }
                    totalBreakIceCostExpenditure += allModifications;

                    // Only ice still ahead in the run is counted, capped at the server's ice count
                    // so GetRange stays in bounds.
                    int breakIceAmountOnServer = Math.Min(session.GameState.IceRemainingInRun, attackedServer.Ice.Count);
                    if (logFunc != null)
                    {
                        // Each remaining ice is listed by title if visible, by its
                        // highest-weighted candidate if known, and as UNKNOWN otherwise.
                        logFunc("[DEBUG Ice in server: " + string.Join(", ", attackedServer.Ice.GetRange(0, breakIceAmountOnServer).Select(c => c.CanBeSeenByPlayer(PlayerSide.Runner) ? c.Info.Title : (runnerKnowledgeStream.IsCardKnown(c) ? runnerKnowledgeStream.GetPossibleCards(c, session.GameState).OrderByDescending(p => p.Value).First().Key.Info.Title : "UNKNOWN"))) + "]");
                    }
                    if (runnerHasRightIcebreakerInstalled || cardStrategyHints.RunPlanning.IsRunToTax) // If it's a tax run we calculate a budget the first unknown ice. We assume we can install a good enough breaker next turn and break the first ice and tax.
                    {
                        List<int> spendingToBreakIce = new List<int>();
                        // One spendable credit total is gathered for each breaker matching a
                        // subtype the server might have, plus the base pool in the fallback case.
                        if (serverHasBarrier && currentBarrier != null)
                        {
                            spendingToBreakIce.Add(session.GameState.GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.Use, currentBarrier));
                        }
                        if (serverHasCodegate && currentCodeGate != null)
                        {
                            spendingToBreakIce.Add(session.GameState.GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.Use, currentCodeGate));
                        }
                        if (serverHasSentry && currentSentry != null)
                        {
                            spendingToBreakIce.Add(session.GameState.GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.Use, currentSentry));
                        }
                        if(countOnBaseCreditPool)
                        {
                            spendingToBreakIce.Add(session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner));
                        }

                        // We are able to break some ice, allow spending based on unbreakable ice variant.
                        if (spendingToBreakIce.Count > 0)
                        {
                            // The smallest pool is taken as the budget, because the weakest
                            // breaker limits how much ice can be broken.
                            totalBreakIceCostExpenditure = spendingToBreakIce.Min();
                        }

                        // The cost is the number of unknown ice among those still ahead multiplied
                        // by the per-ice guess. For example, 3 ice ahead with 2 unknown and a
                        // guess of 4 gives 8.
                        int requiredBreakCostForAllUnknownIce = attackedServer.Ice.GetRange(0, breakIceAmountOnServer).Count(c => allUnknownIce.Contains(c)) * guessBreakIceCost;
                        // A tax run only needs enough for one guessed break; otherwise the whole
                        // estimated cost must fit the budget.
                        if ((totalBreakIceCostExpenditure >= requiredBreakCostForAllUnknownIce) || (cardStrategyHints.RunPlanning.IsRunToTax && totalBreakIceCostExpenditure >= guessBreakIceCost))
                        {
                            if(cardStrategyHints.RunPlanning.IsRunToTax)
                            {
                                failedToBreakIceReason += $"This is a run to tax but can maybe break the first unknown ice ({guessBreakIceCost} cost, {totalBreakIceCostExpenditure} budget). ";
                            }
                            else
                            {
                                failedToBreakIceReason += $"Can probably break the unknown ice ({requiredBreakCostForAllUnknownIce} cost, {totalBreakIceCostExpenditure} budget). ";
                            }

                            // The runner's simulated credits are reduced by the estimated break
                            // cost and increased by the run-budget modifications.
                            modificationToRunnerSimulationCredits += -requiredBreakCostForAllUnknownIce + allModifications;
                            disabledActionCardIDs = allUnknownIce.Select(c => c.InstanceID).ToHashSet();
                        }
                        else
                        {
                            if (logFunc != null)
                            {
                                logFunc(failedToBreakIceReason + $"Probably not able to break the unknown ice ({requiredBreakCostForAllUnknownIce} cost, {totalBreakIceCostExpenditure} budget). ");
                            }
                            // An empty path is returned when the budget falls short, and it is not
                            // cached.
                            return new RunPath(session.GameState);
                        }
                    }
                    else
                    {
                        if (logFunc != null)
                        {
                            logFunc(failedToBreakIceReason + $"Not feeling confident that I have the breakers I need (only have {(string.Join(", ", session.GameState.InstalledIcebreakers().Select(c => c.Info.Title)))}). ");
                        }
                        return new RunPath(session.GameState);
                    }

                    // Damage is considered possible only when the breaker check failed, a sentry
                    // could be present, and either no sentry breaker is installed or the budget is
                    // below one guessed break.
                    bool mightTakeDamage = !runnerHasRightIcebreakerInstalled && serverHasSentry && (currentSentry == null || totalBreakIceCostExpenditure < guessBreakIceCost);
                    if (!runCalculatorFlags.AllowJackOut && mightTakeDamage)
                    {
                        // We aren't allowed to jack out from this server
                        if (!runCalculatorFlags.AllowDamage)
                        {
                            // But we aren't either allowed to take damage, end early!
                            if (logFunc != null)
                            {
                                logFunc(failedToBreakIceReason + $"Might wait until it is not so dangerous (I don't want to take damage right now).");
                            }
                            return new RunPath(session.GameState);
                        }
                        else if (session.GameState.GripCountForRevealOrTrash < 3)
                        {
                            if (logFunc != null)
                            {
                                logFunc(failedToBreakIceReason + $"Might wait until it is not so dangerous (only {session.GameState.GripCountForRevealOrTrash} cards in grip!).");
                            }
                            return new RunPath(session.GameState);
                        }
                        else if(!cardStrategyHints.RunPlanning.IsRunToTax && CardStrategyHints.GetCurrentOverDraw(session.GameState, PlayerSide.Runner) < 0)
                        {
                            // Runs that are not tax runs should be a waiting game, don't get mediocre value if you don't have to right now.
                            // (especially with under curb)
                            if (logFunc != null)
                            {
                                logFunc(failedToBreakIceReason + $"Might wait until a full hand for non-tax run (currently {session.GameState.GripCountForRevealOrTrash} cards in hand, {CardStrategyHints.GetCurrentOverDraw(session.GameState, PlayerSide.Runner)} overdraw).");
                            }
                            return new RunPath(session.GameState);
                        }
                    }

                    if (logFunc != null)
                    {
                        logFunc(failedToBreakIceReason);
                    }
                }
                else
                {
                    if (logFunc != null)
                    {
                        logFunc("No unknown ice, so that's good.");
                    }
                }
            }

            // The incoming session is kept so the log can show credits before and after the
            // adjustment.
            GameSession previousSession = session;
            
            // The search runs on the session returned by CreateCopy. All credit adjustments below
            // are applied to it.
            session = session.GameState.HACK_GetGameSession().CreateCopy();

            // If dropping below zero, correct it to avoid errors.
            if (modificationToCorpSimulationCredits < -session.GameState.CorpCredits)
            {
                modificationToCorpSimulationCredits = 0;
            }
            session.GameState.CorpCredits += modificationToCorpSimulationCredits;

            // If dropping below zero, correct it to avoid errors.
            if (modificationToRunnerSimulationCredits < -session.GameState.RunnerCredits)
            {
                modificationToRunnerSimulationCredits = 0;
            }
            session.GameState.RunnerCredits += modificationToRunnerSimulationCredits;
            string unknownIceNote = disabledActionCardIDs.Count == 0 ? "" : " and not allowed to rez unknown ice";
            if (logFunc != null)
            {
                logFunc($"Modification to simulation: Corp {modificationToCorpSimulationCredits} credits ({previousSession.GameState.CorpCredits} to {session.GameState.CorpCredits}){unknownIceNote}, Runner {modificationToRunnerSimulationCredits} credits ({previousSession.GameState.RunnerCredits} to {session.GameState.RunnerCredits})");
            }

            List<int> knownCardIDs = session.GameState.AllCardInstances.Where(c => c.CanBeSeenByPlayer(PlayerSide.Runner)).Select(c => c.InstanceID).ToList();

            // Figure out if we could risk running and not getting agenda
            bool willCertainlyAccessAgenda = false;
            // The check depends on the server type. Archives counts any agenda in its discard. R&D
            // checks the top cards up to the non-root access limit. A remote counts only agendas
            // visible to the runner in its root.
            if (attackedServer is Archives archives)
            {
                willCertainlyAccessAgenda = archives.Discard.Any(c => c.Info.Type == CardType.Agenda);
            }
            else if (attackedServer is RnD rnd)
            {
                willCertainlyAccessAgenda = session.GameState.RnDTop(session.GameState.CalculateHQorRnDNonRootAccessLimit(rnd)).Any(c => c.Info.Type == CardType.Agenda);
            }
            else if (attackedServer is HQ hq)
            {
                // For HQ, the result is true when the access limit exceeds the number of hand
                // cards the runner cannot see. For example, 5 cards with 2 visible leaves 3
                // unseen, so a limit of 4 gives true and a limit of 3 gives false.
                willCertainlyAccessAgenda = session.GameState.CalculateHQorRnDNonRootAccessLimit(hq) > session.GameState.HQ.Hand.Count - session.GameState.HQ.Hand.Count(c => c.CanBeSeenByPlayer(PlayerSide.Runner));
            }
            else
            {
                willCertainlyAccessAgenda = attackedServer.Root.Any(c => c.CanBeSeenByPlayer(PlayerSide.Runner) && c.Info.Type == CardType.Agenda);
            }

            List<PlayerActionType> successfulAccessTypes;
            // When an agenda is not certain, trashing, stealing or returning an accessed card all
            // count as success. When it is certain, only a steal counts.
            if (!willCertainlyAccessAgenda)
            {
                successfulAccessTypes = new List<PlayerActionType>() { PlayerActionType.BasicAccessTrash, PlayerActionType.StealAccessedCard, PlayerActionType.ReturnAccessedCard };
            }
            else
            {
                successfulAccessTypes = new List<PlayerActionType>() { PlayerActionType.StealAccessedCard };
            }

            // These baseline figures are read from the adjusted copy and handed to the
            // RunValueCalculator together with the flags and access types.
            int initialVirusCounters = session.GameState.Rig.Sum(c => c.VirusCounters);
            int initialCorpAgendaCounters = session.GameState.CorpScorePile.Sum(c => c.AgendaCounters);
            int initialStealthCredits = session.GameState.Rig.Sum(c => c.GetFinalSubtypes().Contains(Subtype.Stealth) ? c.Credits : 0);
            int initialCorpField = session.GameState.GetInstalledCorpCards().Count;
            
            // The target is taken from the run's start record rather than CurrentServer. If no
            // server has that ID, the null-conditional chain yields 0 cards.
            int attackedServerID = session.GameState.TurnHistory.GetMostRecentRunStart().InitialTarget.InstanceID;
            int initialCardsInAttackedServerOrRoot = session.GameState.GetServerByID(attackedServerID)?.GetCardsInServerOrRoot()?.Count ?? 0;
            int initialRnDCards = session.GameState.RnD.Deck.Count;
            int initialHQCards = session.GameState.HQ.Hand.Count;
            int initialCorpCredits = session.GameState.CorpCredits;
            int initialRunnerCredits = session.GameState.RunnerCredits - modificationToRunnerSimulationCredits;
            int initialRemainingClicks = session.GameState.GetRemainingClicks(PlayerSide.Runner);
            int initialDamage = session.GameState.TurnHistory.OfType<DamageRecord>().Sum(c => c.AmountSuccessful);
            int initialCoreDamage = session.GameState.TurnHistory.OfType<DamageRecord>().Sum(c => c.Type == DamageType.Core ? c.AmountSuccessful : 0);
            int initialGripCards = session.GameState.GripCountForRevealOrTrash;
            int initialRigCards = session.GameState.Rig.Count;
            int initialHostedRunnerCards = session.GameState.Rig.Sum(c => c.HostChildren.Count(hc => hc.Info.Side == PlayerSide.Runner));
            int initialTags = session.GameState.Tags;
            int initialScoreDiff = session.GameState.RunnerScore - session.GameState.CorpScore;
            // Each derez recorded this turn is valued with the estimate for the runner trashing
            // that card, and the values are summed into a double.
            double initialDerezzed = session.GameState.TurnHistory.OfType<DerezRecord>().Sum(c => cardStrategyHints.GetRoughEstimatedValueOfRunnerTrashingCorpCard(session.GameState, c.DerezzedCard));

            var runValueCalculator = new RunValueCalculator()
            {
                cardStrategyHints = cardStrategyHints,
                runCalculatorFlags = runCalculatorFlags,
                requiredFinalActionType = requiredFinalActionType,
                successfulAccessTypes = successfulAccessTypes,
                modificationToCorpSimulationCredits = modificationToCorpSimulationCredits,
                attackedServerID = attackedServerID,
                initialVirusCounters = initialVirusCounters,
                initialCorpAgendaCounters = initialCorpAgendaCounters,
                initialStealthCredits = initialStealthCredits,
                initialCorpField = initialCorpField,
                initialCardsInAttackedServerOrRoot = initialCardsInAttackedServerOrRoot,
                initialRnDCards = initialRnDCards,
                initialHQCards = initialHQCards,
                initialCorpCredits = initialCorpCredits,
                initialRunnerCredits = initialRunnerCredits,
                initialRemainingClicks = initialRemainingClicks,
                initialDamage = initialDamage,
                initialCoreDamage = initialCoreDamage,
                initialGripCards = initialGripCards,
                initialRigCards = initialRigCards,
                initialHostedRunnerCards = initialHostedRunnerCards,
                initialTags = initialTags,
                initialScoreDiff = initialScoreDiff,
                initialDerezzed = initialDerezzed,
            };

            // Restrict to clicks required only to save breach if required
            RunPath runPath = new BreadthFirstSearch(PlayerSide.Runner, cardDatabase, cardStrategyHints, 400, 100, runValueCalculator.IsRunSuccess, runValueCalculator.IsRunOver, runValueCalculator.RunValueFunction, BreadthFirstSearch.LogMode.Concise)
            {
                ProgressFunc = progressFunc,
                AllowJackOut = runCalculatorFlags.AllowJackOut,
                ValidRootAction = cardStrategyHints.IsValidActionForRunBFS(disabledActionCardIDs),
                ValidNonRootAction = cardStrategyHints.IsValidActionForRunBFS(disabledActionCardIDs)
            }.GetBestActions(session, modificationToCorpSimulationCredits: modificationToCorpSimulationCredits, modificationToRunnerCredits: modificationToRunnerSimulationCredits);

            // The search runs under the given flags and the same credit adjustments. The
            // unknown-ice exclusions are applied to every action. The save requirements are then
            // attached to the resulting path for the cache check on later calls.
            runPath.RequiredStartingGripCount = requiredStartingGripCount;
            runPath.RequiredStartingTrashBudget = requiredStartingTrashBudget;

            // Storing the path overwrites any previous entry for this server. Only paths that
            // reach the search are cached.
            cardStrategyHints.RunnerPathCache[attackedServer.InstanceID] = runPath;

            return runPath;
        }
    }
}
