/*
 * Answers a decision request for the Runner AI. Each call first archives the recent log and brings
 * the per-turn history cache up to date by walking back through earlier game sessions.
 * Available-actions requests are then ranked: Wish actions, duplicate grip copies and wasteful
 * options are dropped, server potentials are computed when a run is legal, and a mid-run search
 * adds its own suggestion. Any other request type goes to a separate path. The chosen response is
 * logged and kept as LastResponse and in the card strategy hints, and RunValueCalculator holds the
 * settings and the success and end tests for run evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class RunnerStrategy : IStrategy
    {
        /// <summary>
        /// Throws unless the Runner, or both sides, are deciding. Returns null only when an
        /// available-actions request ranks no responses; in that case nothing is logged and
        /// LastResponse is left unchanged.
        /// </summary>
        public DecisionResponse GetResponse(DecisionRequest req)
        {
            if (req.DecidingPlayer != PlayerSide.Runner && req.DecidingPlayer != PlayerSide.Both)
            {
                throw new Exception("Runner AI was called when it is not Runner's turn to act");
            }

            // ToList copies the entries before Clear, so the archived list keeps them. Each call
            // adds one archive entry.
            var currentRecentLog = mRecentLog.ToList();
            mArchivedLog.Add(currentRecentLog);
            mRecentLog.Clear();

            // Update game state history cache
            if (mGameState.TurnNumber > mStrategyStateCache.Turns)
            {
                // One slot for each turn index from 0 to TurnNumber, so a session's turn number
                // indexes the list directly; e.g. TurnNumber 3 gives four null slots.
                List<History> allTurnHistories = new List<History>();
                for (int i = 0; i < mGameState.TurnNumber + 1; i++)
                {
                    allTurnHistories.Add(null);
                }
                // Walks from the current session back through earlier ones and stops at the first
                // turn the cache already holds, or when no session is left. The first session met
                // for a turn is its latest one, so that session's LastTurnHistory is kept and
                // older sessions of the same turn are skipped.
                for (var session = mGameState.HACK_GetGameSession(); session != null && session.GameState.TurnNumber > mStrategyStateCache.Turns; session = session.GetPreviousSession())
                {
                    if (allTurnHistories[session.GameState.TurnNumber] == null)
                    {
                        allTurnHistories[session.GameState.TurnNumber] = session.GameState.LastTurnHistory;
                    }
                }
                // Adds the histories in ascending turn order and skips turns with no session
                // found. Only turns before the current one are logged as catch-up; e.g. with cache
                // Turns 1 and TurnNumber 3, turns 2 and 3 are added and only turn 2 is reported.
                for (int i = 0; i < allTurnHistories.Count; i++)
                {
                    if (allTurnHistories[i] != null)
                    {
                        if (i < mGameState.TurnNumber)
                        {
                            Log($"Catching up history from Turn {i}");
                        }
                        mStrategyStateCache.AddTurn(allTurnHistories[i]);
                    }
                }
                Log($"Current Turn: {mGameState.TurnNumber}");
            }

            // Reset for each request; the steps below set it to name their phase and clear it
            // again before ranking.
            mLogicContext = "";

            // The last element of the timing engine's state stack is passed as the current rules
            // state machine to both response paths, so an empty stack has to throw.
            var stateStack = mGameState.HACK_GetTimingEngine().DEBUG_GetStateStack();
            if (stateStack.Count < 1)
            {
                throw new Exception("State stack is empty");
            }
            var rulesStateMachine = stateStack[stateStack.Count - 1];
            Log("Grip: " + string.Join(", ", mGameState.GetGripForRevealOrTrash().Select(card => card.ToString())));

            DecisionResponse chosenDecision;
            if (req is AvailableActionsRequest aareq)
            {
                // Wish actions are never offered for ranking.
                var legalOptions = aareq.Actions.Where(aam => aam.Type != PlayerActionType.Wish).ToList();
                // Distinct grip cards behind the legal actions. The hints pick duplicate copies
                // from these, and actions on the picked copies are filtered out below.
                var duplicateCheckCardInstances = legalOptions.Select(aam => mGameState.GetInstanceFromId(aam.Card1Id)).Where(c => c != null && c.Zone == CardInstanceZoneType.Grip).Distinct().ToList();
                var excludedDuplicateIds = CardStrategyHints.GetDuplicateInstanceIdsToExclude(duplicateCheckCardInstances);

                mLogicContext = "Pre-checking wastefulness";
                // An option survives if its card is not an excluded duplicate and, when its
                // Card1Id names a card, the option passes the install check (installs only) and
                // the activate check and is not excluded for any purpose. Actions whose Card1Id
                // resolves to no card pass unchecked.
                var nonWastefulOptions = legalOptions.Where(aam =>
                {
                    if (excludedDuplicateIds.Contains(aam.Card1Id))
                    {
                        return false;
                    }
                    var card = mGameState.GetInstanceFromId(aam.Card1Id);
                    if (card == null)
                    {
                        return true;
                    }
                    if (aam.Type == PlayerActionType.InstallRunner && !mCardStrategyHints.IsBasicWastefulInstallCheckPassed(mGameState, card, legalOptions, aam))
                    {
                        return false;
                    }
                    return mCardStrategyHints.IsBasicWastefulActivateCheckPassed(mGameState, aam) && !mCardStrategyHints.IsActionExcluded(mGameState, legalOptions, aam, CardStrategyHints.GetAllPurposes());
                }).ToList();
                // If filtering removed every option, all legal options are ranked instead, so the
                // list is never emptied by filtering alone; the excluded duplicate ids are still
                // passed to the ranking.
                if (legalOptions.Count > 0 && nonWastefulOptions.Count < 1)
                {
                    Log("Oh no! All options are wasteful. Oh well.");
                    nonWastefulOptions = legalOptions;
                }

                // Potentials are computed from all legal options, not just the non-wasteful ones,
                // and only when a run is among them.
                if (legalOptions.Any(aam => aam.Type == PlayerActionType.Run))
                {
                    mLogicContext = "Calculating server potentials";
                    CalculateServerPotentials(legalOptions);
                }

                AvailableActionsResponse bestMidRunResponse = null;
                // The as-cast yields null if the search returns a response that is not an
                // available-actions response.
                if (mGameState.HACK_GetTimingEngine().GetRunState() != RunState.None)
                {
                    bestMidRunResponse = GetBestMidRunResponse() as AvailableActionsResponse;
                }

                mLogicContext = "";
                // Ranked best first: the first entry is chosen and the whole list is stored in the
                // hints.
                var rankedResponses = GetAvailableActionsResponseInternal(aareq, nonWastefulOptions, rulesStateMachine, bestMidRunResponse, excludedDuplicateIds);
                if (rankedResponses.Count < 1)
                {
                    return null;
                }
                chosenDecision = rankedResponses[0];
                mCardStrategyHints.RunnerLastRankedActionModels = rankedResponses.Select(r => r.ChosenAction).ToList();
            }
            else
            {
                chosenDecision = GetOtherResponseInternal(req, rulesStateMachine);
            }

            // Available-actions responses print as their action; other responses print through the
            // breadth-first search formatter.
            string message = chosenDecision is AvailableActionsResponse aar
                ? aar.ChosenAction.GetAvailableActionString(mGameState)
                : BreadthFirstSearch.GetResponseAsString(chosenDecision, mGameState.HACK_GetGameSession(), PlayerSide.Runner);
            Log($"[Response to {req}] {message}");
            LastResponse = chosenDecision;
            mCardStrategyHints.RunnerLastResponse = chosenDecision;
            return chosenDecision;
        }

        /// <summary>
        /// During a run, the Runner's next response on the best path through the rest of the run (the cached path while
        /// it still fits the game, else a new search), or null if there is none.
        /// </summary>
        private DecisionResponse GetBestMidRunResponse()
        {
            var session = mGameState.HACK_GetGameSession();
            var runState = session.TimingEngine.GetRunState();
            // Returns null outside a run and in the two breach-success states, so only the other
            // run phases are searched.
            if (runState == RunState.None || runState == RunState.Success_Breach || runState == RunState.Success_BreachReplacement)
            {
                return null;
            }

            // A search is made only when the Runner decides now, because the first step of the
            // path must answer this very request.
            var request = session.GetCurrentRequest();
            if (request == null || request.DecidingPlayer != PlayerSide.Runner)
            {
                return null;
            }

            // The caller's logic context is saved and restored, so labels set by GetResponse
            // survive this call.
            var previousLogicContext = mLogicContext;
            mLogicContext = "Mid-run";
            var attackedServer = mGameState.CurrentServer;
            var requiredFinalActionType = PlayerActionType.None;
            // Stays None when there is no current server or the hints have no entry for it.
            if (attackedServer != null && mCardStrategyHints.ServerList.TryGetValue(attackedServer.InstanceID, out var serverCache))
            {
                requiredFinalActionType = serverCache.RequiredFinalActionType;
            }
            // Takes the tax-run flag from run planning, and the second flag is true when no grip
            // cards are cached as worth keeping; the last two flags stay false.
            var flags = new RunCalculatorFlags(mCardStrategyHints.RunPlanning.IsRunToTax,
                mCardStrategyHints.RunnerCachedCardsInHandWorthKeeping.Count == 0, false, false);

            var runPath = CalculateRun(session, mCardDatabase, mCardStrategyHints, mRunnerAiKnowledgeStream, ProgressFunc, flags, requiredFinalActionType, Log);

            DecisionResponse response = null;
            if (runPath.BFSNodes.Count == 0)
            {
                Log("No path found for the rest of the run");
            }
            else if (runPath.BFSNodes[0].DecidingPlayer != PlayerSide.Runner || !request.IsSatisfiedBy(runPath.BFSNodes[0].Response, session))
            {
                Log("Run path does not start with a response to " + request);
            }
            else
            {
                response = runPath.BFSNodes[0].Response;
                Log("Following run path: " + string.Join(" > ", runPath.BFSNodes.Select(n => BreadthFirstSearch.GetResponseAsString(n.Response, n.Parent.Session, n.DecidingPlayer))));
            }
            mLogicContext = previousLogicContext;
            return response;
        }

        private sealed partial class RunValueCalculator
        {
            internal CardStrategyHints cardStrategyHints;
            internal RunCalculatorFlags runCalculatorFlags;
            /// <summary>
            /// IsRunSuccess uses requiredFinalActionType when it is set and falls back to
            /// successfulAccessTypes only when it is None.
            /// </summary>
            internal PlayerActionType requiredFinalActionType;
            internal List<PlayerActionType> successfulAccessTypes;
            internal int modificationToCorpSimulationCredits;
            internal int attackedServerID;

            /// <summary>
            /// Starting values for the evaluation; neither of the two tests below reads them.
            /// </summary>
            internal int initialVirusCounters;
            internal int initialCorpAgendaCounters;
            internal int initialStealthCredits;
            internal int initialCorpField;
            internal int initialCardsInAttackedServerOrRoot;
            internal int initialRnDCards;
            internal int initialHQCards;
            internal int initialCorpCredits;
            internal int initialRunnerCredits;
            internal int initialRemainingClicks;
            internal int initialDamage;
            internal int initialCoreDamage;
            internal int initialGripCards;
            internal int initialRigCards;
            internal int initialHostedRunnerCards;
            internal int initialTags;
            internal int initialScoreDiff;
            internal double initialDerezzed;

            // Success: the Runner got the access it ran for
            internal bool IsRunSuccess(GameSession session, DecisionResponse decision)
            {
                // Only an available-actions response can count. E.g. with requiredFinalActionType
                // None, choosing any action type listed in successfulAccessTypes gives true; with
                // a required type set, only that exact type does.
                if (decision is AvailableActionsResponse availableActionsResponse)
                {
                    var actionType = availableActionsResponse.ChosenAction.Type;
                    return requiredFinalActionType != PlayerActionType.None
                        ? actionType == requiredFinalActionType
                        : successfulAccessTypes.Contains(actionType);
                }
                return false;
            }

            // Nothing to search past the end of the run
            internal bool IsRunOver(GameSession session, DecisionResponse decision)
            {
                // The run is over once the run state is back to None or the match has ended; the
                // decision is not consulted.
                return session.TimingEngine.GetRunState() == RunState.None || session.GameState.MatchState == MatchState.Ended;
            }
        }
    }
}
