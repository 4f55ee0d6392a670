/*
 * Chooses the Corporation's reply to every decision the rules engine asks of it. GetResponse is
 * the entry point. It archives the previous log, feeds unseen turn histories into the strategy
 * cache and replays a cached score/trash/kill path while that path still validates. Otherwise, for
 * action requests it filters the legal options, asks GetAvailableActionsResponseInternal for a
 * priority-ordered list and may swap the first entry for a replacement; all other request kinds go
 * through the GetOtherResponseInternal switch. Almost every judgement is delegated to
 * CardStrategyHints, and what-if checks run on copies of the game session so the live game is
 * untouched.
 */
using System;
using System.Linq;
using Netrunner.Protocol;
using Netrunner.Engine;
using System.Collections.Generic;

namespace Netrunner.Ai
{
    /// <summary>
    /// Implements IStrategy for the Corporation side; an instance keeps per-game state (logs,
    /// action queue, history cache), so it belongs to a single game state.
    /// </summary>
    public class CorpStrategy : IStrategy
    {
        /// <summary>
        /// Card catalogue used for breadth-first searches and for listing nameable cards when a
        /// card name must be chosen.
        /// </summary>
        private readonly CardDatabase mCardDatabase;
        /// <summary>
        /// Live game state that every decision reads; simulations copy its session instead of
        /// mutating it.
        /// </summary>
        private readonly CGameState mGameState;
        /// <summary>
        /// Hint engine created in the constructor and given this strategy, both knowledge streams
        /// and the state cache, so it sees the same history that GetResponse feeds in.
        /// </summary>
        private readonly CardStrategyHints mCardStrategyHints;
        /// <summary>
        /// Per-turn history cache; its Turns count tells GetResponse which turns still need
        /// catching up.
        /// </summary>
        private readonly StrategyStateCache mStrategyStateCache;
        /// <summary>
        /// Each GetResponse call appends one snapshot of the lines logged since the previous call,
        /// so the first entry is empty and each later entry holds the reasoning behind the
        /// preceding decision.
        /// </summary>
        private readonly List<List<string>> mArchivedLog;
        /// <summary>
        /// Receives every Log message whether or not console logging is enabled; GetResponse moves
        /// it into the archive and clears it at the start of each call.
        /// </summary>
        private readonly List<string> mRecentLog;
        private readonly AiKnowledgeStream mCorpAiKnowledgeStream;
        private readonly AiKnowledgeStream mRunnerAiKnowledgeStream;
        /// <summary>
        /// Stage label shown in console log lines; an empty string means no label is printed.
        /// </summary>
        private string mLogicContext;
        /// <summary>
        /// Optional progress callback passed on to the breadth-first search and to the general
        /// simulation; may be null.
        /// </summary>
        private readonly Action<int, float> ProgressFunc;
        /// <summary>
        /// Exposes the hint engine under the name it was given.
        /// </summary>
        public CardStrategyHints HACK_GetCardStrategyHints() { return mCardStrategyHints; }
        /// <summary>
        /// Last response returned, set both when a cached path is followed and at the end of a
        /// normal decision.
        /// </summary>
        public DecisionResponse LastResponse = null;
		public List<List<string>> ArchivedLog { get { return mArchivedLog;  } }
		public List<string> RecentLog { get { return mRecentLog; } }
        /// <summary>
        /// Planned actions consumed from the front: the head is removed only when a legal option
        /// matches it via AvailableActionModel.AreEqual; an unmatched head stays queued and normal
        /// ranking proceeds.
        /// </summary>
        public List<AvailableActionModel> ActionQueue = new List<AvailableActionModel>();
		public AiKnowledgeStream CorpKnowledgeStream { get { return mCorpAiKnowledgeStream; } }
        public AiKnowledgeStream RunnerKnowledgeStream { get { return mRunnerAiKnowledgeStream; } }
        /// <summary>
        /// Optional process-wide instance, set only when the constructor is asked to register
        /// itself.
        /// </summary>
        private static CorpStrategy globalInstance = null;
        /// <summary>
        /// Returns the registered instance and throws InvalidOperationException when none has been
        /// registered.
        /// </summary>
        public static CorpStrategy GetGlobalInstance()
        {
            if (globalInstance == null)
            {
                throw new InvalidOperationException("Can't call for static instance, none has been set.");
            }
            return globalInstance;
        }

        /// <summary>
        /// Same lookup as GetGlobalInstance but returns null instead of throwing when nothing is
        /// registered.
        /// </summary>
        public static CorpStrategy GetGlobalInstanceOrNull()
        {
            if (globalInstance == null) {
                return null;
            }
            return GetGlobalInstance();
        }

        /// <summary>
        /// Unregisters the global instance; it must be called before another instance can register,
        /// because the constructor throws while one is still set.
        /// </summary>
        public static void ClearGlobalInstance()
        {
            globalInstance = null;
        }

        /// <summary>
        /// Construction order matters: the session is told to keep previous sessions so GetResponse
        /// can walk back through them, the knowledge streams are initialised before they are read,
        /// and the hint engine is built last because it needs both streams and the cache.
        /// </summary>
        public CorpStrategy(CardDatabase db, CGameState gameState, Action<int, float> onAiProgress = null, bool setGlobalInstance = false)
		{
            mCardDatabase = db;
            mGameState = gameState;
            // Enables retention of earlier sessions, which GetResponse walks with
            // GetPreviousSession to catch up turn histories.
            mGameState.HACK_GetGameSession().StorePreviousSessions = true;
            mStrategyStateCache = new StrategyStateCache();
            mArchivedLog = new List<List<string>>();
            mRecentLog = new List<string>();
            mLogicContext = "";
            this.ProgressFunc = onAiProgress;
            // Must run before the two stream properties are read below, which is why it precedes
            // the casts.
            mGameState.HACK_GetGameSession().InitialiseAiKnowledgeStreams();
            // Cast to the concrete stream type; if the session held a different type this would
            // throw InvalidCastException.
            this.mCorpAiKnowledgeStream = (AiKnowledgeStream)mGameState.HACK_GetGameSession().CorpAiKnowledgeEventStream;
            this.mRunnerAiKnowledgeStream = (AiKnowledgeStream)mGameState.HACK_GetGameSession().RunnerAiKnowledgeEventStream;
            // Receives this strategy itself, so the hints can call back into it.
            mCardStrategyHints = new CardStrategyHints(db, this, mCorpAiKnowledgeStream, mRunnerAiKnowledgeStream, mStrategyStateCache);
            // Registration is opt-in; a second registering instance throws even though its fields
            // are already fully set.
            if (setGlobalInstance) {
                if (globalInstance != null)
                {
                    throw new InvalidOperationException("Not thread-safe, limit to one instance at a time.");
                }
                globalInstance = this;
            }
        }

		/// <summary>
		/// Every message is kept in mRecentLog; it is printed only when the session's LogAiThinking
		/// flag is set, as "Corp AI, &lt;context&gt;: &lt;message&gt;" or "Corp AI:
		/// &lt;message&gt;" when no context is set.
		/// </summary>
		private void Log(string message)
        {
            mRecentLog.Add(message);
            if (!mGameState.HACK_GetGameSession().LogAiThinking) { return; }
            Utilities.Log($"Corp AI" + (mLogicContext != "" ? ", " + mLogicContext : "") + $": {message}");
        }

        /// <summary>
        /// Returns true when any card in the server's root has Ambush among its final subtypes;
        /// only root cards are inspected, and a null server gives false.
        /// </summary>
        public static bool IsAmbushServer(Server server)
        {
            if (server == null) { return false; } // firewall, shouldn't happen but let's be safe
            foreach (var card in server.Root)
            {
                if (card.GetFinalSubtypes().Contains(Subtype.Ambush)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Picks one economy action: installs into a new remote (ServerId -1) and all non-install
        /// options pass the filter, but installs into a server whose root already holds an asset or
        /// agenda are dropped; then the credit hint is tried, then the draw hint, then clicking for
        /// credit, and null comes back if none apply.
        /// </summary>
        private AvailableActionModel GetBestMainPhaseEconomyOption(List<AvailableActionModel> legalOptions)
        {
            var filteredLegalOptions = legalOptions
                .Where((option) =>
                {
                    // Non-install options and new-remote installs always survive the filter.
                    if (option.Type != PlayerActionType.InstallCorp || option.ServerId == -1) { return true; }
                    Server server = mGameState.GetServerByID(option.ServerId);
                    return !server.Root.Any(c => c.Info.Type == CardType.Asset || c.Info.Type == CardType.Agenda); // don't install an asset/agenda without advancing it even if it's the best econ option at the moment, that's effectively blowing a click/2 to advance
                }).ToList();
            var actionTypes = filteredLegalOptions.Select((action) => action.Type).Distinct().ToList(); // helps where there are multiple options but of the same action types (e.g. rez, install)
            // Credit economy takes precedence; the draw hint is only consulted when this returns
            // null.
            var choice = mCardStrategyHints.GetBestCreditEconomyActionOrNull(mGameState, filteredLegalOptions);
            if (choice != null) {
                Log($"{choice.GetAvailableActionString(mGameState)} might be good credit economy");
                return choice;
            }
            // Only actions whose click cost is strictly below the remaining clicks are offered to
            // the draw hint, so with 1 click left a 1-click action is excluded and at least one
            // click always remains after the chosen action.
            var drawchoice = mCardStrategyHints.GetBestDrawEconomyActionOrNull(mGameState, filteredLegalOptions.Where(aam => CardStrategyHints.GetActionCosts(mGameState, aam).Clicks < mGameState.GetRemainingClicks(PlayerSide.Corporation)).ToList(), PlayerSide.Corporation, Log);
            if (drawchoice != null)
            {
                return drawchoice;
            }
            Log("No good econ options...");
            // Last resort is the basic click-for-credit option, or null when that option is
            // absent.
            return filteredLegalOptions.FirstOrDefault((action) => action.Type == PlayerActionType.ClickForCredit); // same as runner but without fallback of draw since this can be used during i.e. out of XP battle
        }

        /// <summary>
        /// Runs a breadth-first search from the live session for the best sequence up to passing
        /// priority and returns the response at the first node, throwing when the search yields
        /// none.
        /// </summary>
        public DecisionResponse GetGeneralBestDecisionUntilPassPriority()
        {
            // Every simulated decision counts as succeeded and none ends the search early, so
            // ranking rests entirely on calculateValue.
            bool checkSuccess(GameSession session, DecisionResponse decision) { return true; }
            bool checkTerminal(GameSession session, DecisionResponse decision) { return false; }
            // Weighted end-state score: for example a score lead of 2, credit lead of 5, install
            // lead of 3 and hand value of 4 give 0.2 + 0.05 + 0.06 + 0.12 = 0.43, while any
            // Corporation win adds 10 and outweighs all of these.
            double calculateValue(GameSession session, DecisionResponse decision, bool succeeded)
            {
                // for turn-end purposes, score is high value, credits are medium value, installs are low, and remaining hand cards are incremental
                var scoreDiff = (double)session.GameState.CorpScore - session.GameState.RunnerScore;
                var creditDiff = session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) - session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
                var installDiff = session.GameState.GetInstalledCorpCards().Count - session.GameState.GetInstalledRunnerCards().Count;
                // Hand term is the HQ hand count minus the state's GripCountForRevealOrTrash
                // value.
                var handSize = session.GameState.HQ.Hand.Count - session.GameState.GripCountForRevealOrTrash;
                double score = 0;
                score += 0.1 * scoreDiff;
                score += 0.01 * creditDiff;
                score += 0.02 * installDiff;
                score += 0.03 * handSize;
                // The win bonus applies only once the match has ended with one of the three
                // Corporation win reasons.
                if (session.GameState.MatchState == MatchState.Ended)
                {
                    if (session.GameState.MatchEndReason == MatchEndReason.CorpWinViaFlatline
                        || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaAgendaPoints
                        || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaCardEffect)
                    {
                        score += 10;
                    }
                }
                return score;
            }
            var searcher = new BreadthFirstSearch(PlayerSide.Corporation, mCardDatabase, mCardStrategyHints, 100, 10,
            checkSuccess, checkTerminal, calculateValue, logMode: BreadthFirstSearch.LogMode.Concise);
            searcher.ProgressFunc = ProgressFunc;
            // The first step may be any action, including passing priority straight away.
            searcher.ValidRootAction = (CGameState gameState, AvailableActionModel action, List<AvailableActionModel> actions) =>
            {
                return true;
            };
            // Below the root, passing priority is excluded from the search.
            searcher.ValidNonRootAction = (CGameState gameState, AvailableActionModel action, List<AvailableActionModel> actions) =>
            {
                return action.Type != PlayerActionType.PassPriority;
            };
            // Searches from the live session; the two zeros are passed through exactly as in the
            // validation call made in GetResponse.
            var results = searcher.GetBestActions(mGameState.HACK_GetGameSession(), 0, 0);
            if (results.BFSNodes.Count == 0)
            {
                throw new Exception("MCST found 0 responses");
            }
            // The first node in the results is taken as the chosen decision.
            var bestDecisionNode = results.BFSNodes[0];
            return bestDecisionNode.Response;
        }

        /// <summary>
        /// Builds the candidate responses for an action request in priority order; GetResponse uses
        /// the first entry. Forced cases return a single entry at once, otherwise each stage below
        /// appends to responses, so earlier stages outrank later ones.
        /// </summary>
        private List<(AvailableActionsResponse, ActionPriorityLabel)> GetAvailableActionsResponseInternal(AvailableActionsRequest aareq, List<AvailableActionModel> nonWastefulOptions, RulesStateMachine rulesStateMachine, HashSet<int> excludedDuplicateIds)
        {
            // Rebuilt from the raw request (only wishes removed), so duplicates and wasteful
            // options filtered out by GetResponse still appear in the listing below.
            var legalOptions = aareq.Actions.Where((aa) => aa.Type != PlayerActionType.Wish).ToList();
            Log($"{mGameState.TurnState} (AvailableActionsRequest) choosing from:");
            foreach (var legalOption in legalOptions)
            {
                var tag = "";
                if (!nonWastefulOptions.Contains(legalOption))
                {
                    // Options missing from the non-wasteful list are tagged duplicate when their
                    // card was excluded as an HQ duplicate and wasteful otherwise, which includes
                    // face-down installs removed in GetResponse.
                    tag = excludedDuplicateIds.Contains(legalOption.Card1Id) ? " *duplicate*" : " *wasteful*";
                }
                Log($" - {legalOption.GetAvailableActionString(mGameState)}{tag}");
            }
            // When passing priority is the only legal option there is nothing to decide.
            if (legalOptions.Count == 1 && legalOptions[0].Type == PlayerActionType.PassPriority)
            {
                Log("Autochoosing Pass Priority");
                return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (new AvailableActionsResponse() { ChosenAction = legalOptions[0] }, ActionPriorityLabel.AutoPass) };
            }
            // A queued plan takes precedence over every other stage as long as its head is
            // currently legal.
            if (ActionQueue.Count > 0)
            {
                mLogicContext = "Checking for queued action";
                var nextAction = ActionQueue[0];
                foreach (var action in legalOptions)
                {
                    if (AvailableActionModel.AreEqual(nextAction, action))
                    {
                        ActionQueue.RemoveAt(0);
                        return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (new AvailableActionsResponse() { ChosenAction = action }, ActionPriorityLabel.QueuedAction) };
                    }
                }
                // if we reach here, we didn't find the next action in the queue...
            }
            // A single non-wasteful option is chosen without further evaluation.
            if (nonWastefulOptions.Count == 1)
            {
                Log("Autochoosing the only non-wasteful option");
                return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (new AvailableActionsResponse() { ChosenAction = nonWastefulOptions[0] }, ActionPriorityLabel.AutoChoose) };
            }
            // Distinct action types drive most stage conditions below, e.g. checking for exactly
            // trigger-or-pass.
            var nonWastefulActionTypes = nonWastefulOptions.Select(action => action.Type).Distinct().ToList();
            mLogicContext = "Checking trigger or pass priority (card hint)";
            // When the only choices are selecting a trigger or passing, a card hint is tried
            // first; if it yields nothing, the resolving-ability check runs, and only then the
            // general simulation below.
            if (nonWastefulActionTypes.Count == 2 && nonWastefulActionTypes.Contains(PlayerActionType.SelectTrigger) && nonWastefulActionTypes.Contains(PlayerActionType.PassPriority))
            {
                var triggerChoice = mCardStrategyHints.GetBestTriggerAction(mGameState, nonWastefulOptions);
                if (triggerChoice != null)
                {
                    Log("Deciding based on card strategy hint");
                    return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (new AvailableActionsResponse() { ChosenAction = triggerChoice }, ActionPriorityLabel.TriggerHint) };
                }
            }
            mLogicContext = "Checking for resolving ability";
            // An ExecutionContext on top of the stack means an ability is resolving, so its data
            // lets the hints judge the options in that ability's context.
            if (rulesStateMachine is ExecutionContext rsmec)
            {
                var abilityData = rsmec.AbilityActivation?.Data;
                var maad = new AvailableActionsForAbilityHintData(mGameState, CardStrategyHints.GenerateAvailableActionTuplesForState(mGameState, nonWastefulOptions), abilityData);
                var bestResolvingAction = mCardStrategyHints.GetBestAvailableActionModelOrNull(maad, For.ResolvingAbilityAction);
                if (bestResolvingAction != null)
                {
                    return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (new AvailableActionsResponse() { ChosenAction = bestResolvingAction }, ActionPriorityLabel.Resolving) };
                }
            }
            // Same trigger-or-pass condition as above, reached only when neither the card hint nor
            // the resolving-ability hint produced an action.
            if (nonWastefulActionTypes.Count == 2 && nonWastefulActionTypes.Contains(PlayerActionType.SelectTrigger) && nonWastefulActionTypes.Contains(PlayerActionType.PassPriority))
            {
                mLogicContext = "Choosing trigger or pass priority (general)";
                var bestDecision = mCardStrategyHints.GetBestGeneralDecisionUntilPassPriority(PlayerSide.Corporation, mGameState, ProgressFunc);
                if (bestDecision != null)
                {
                    Log("Deciding based on short-future simulation");
                    return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (bestDecision as AvailableActionsResponse, ActionPriorityLabel.ShortFuture) };
                }
                // If the simulation returns null, passing priority is chosen; the condition above
                // guarantees a pass option exists for First.
                Log("Defaulting to pass priority");
                return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (new AvailableActionsResponse() { ChosenAction = nonWastefulOptions.First((action) => action.Type == PlayerActionType.PassPriority) }, ActionPriorityLabel.ShortFuture) };
            }
            mLogicContext = "Beginning AvailableActionsRequest";
            var responses = new List<(AvailableActionsResponse, ActionPriorityLabel)>();
            // Computed once with the true flag and reused by the advance and urgent-economy
            // stages; the later check at the economy stage uses the false flag.
            bool sufficientCredit = mCardStrategyHints.IsSufficientEconomy(mGameState, PlayerSide.Corporation, true);
            if (sufficientCredit)
            {
                Log($"Don't need more credits right now (have {mGameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation)})");
            } else
            {
                Log($"Credits are a bit of a priority right now (only have {mGameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation)})");
            }
            // Approached-ice rez window: only the rez action for the approached ice itself is
            // considered here.
            if (mGameState.RunState == RunState.ApproachIce_Window_RezIce) // we are facing ice and haven't yet had chance to rez face to face
            {
                mLogicContext = "AvailableActionsRequest approaching ICE";
                var approachedIce = mGameState.GetApproachedIce();
                int approachedIceId = approachedIce.InstanceID;
                var iceServer = mGameState.GetServerByCardInstance(approachedIce);
                var rezAction = nonWastefulOptions.FirstOrDefault((option) => (option.Type == PlayerActionType.Rez && option.Card1Id == approachedIceId));
                if (rezAction != null)
                {
                    // Rezzing is skipped when the ice protects an empty server, and otherwise
                    // happens only if the hint judges the ice worth rezzing.
                    if (!mCardStrategyHints.IsEmptyServer(mGameState, iceServer))
                    {
                        if (mCardStrategyHints.IsIceWorthRezzing(mGameState, approachedIce, iceServer, Log))
                        {
                            Log("Worth rezzing approached ice");
                            responses.Add((new AvailableActionsResponse() { ChosenAction = rezAction }, ActionPriorityLabel.RezApproachedIce));
                        }
                    }
                    else
                    {
                        Log("Not worth rezzing approached ice, server is empty");
                    }
                }
                else
                {
                    Log("Cannot rez approached ice");
                }
            }
            // Adds at most one rez: the first non-ICE, non-Ambush card whose rez action is not
            // excluded by the hints.
            if (nonWastefulActionTypes.Contains(PlayerActionType.Rez))
            {
                mLogicContext = "AvailableActionsRequest consider whether any non-ambush non-ice card should be rezzed";
                var nonAmbushNonIceRezAction = nonWastefulOptions.FirstOrDefault(aam => aam.Type == PlayerActionType.Rez && mGameState.GetInstanceFromId(aam.Card1Id).Info.Type != CardType.ICE && !mGameState.GetInstanceFromId(aam.Card1Id).GetFinalSubtypes().Contains(Subtype.Ambush) && !mCardStrategyHints.IsActionExcluded(mGameState, nonWastefulOptions, aam, new HashSet<For>()));
                if (nonAmbushNonIceRezAction != null)
                {
                    responses.Add((new AvailableActionsResponse() { ChosenAction = nonAmbushNonIceRezAction }, ActionPriorityLabel.RezNonAmbushNonIce));
                }
            }
            // Agenda flood means more than three agendas in HQ, so four or more triggers this
            // stage.
            if (mGameState.HQ.Hand.Count(c => c.Info.Type == CardType.Agenda) > 3)
            {
                mLogicContext = "Considering way to handle agenda flood";
                var floodChoice = mCardStrategyHints.GetBestFloodRescueAction(mGameState, nonWastefulOptions);
                if (floodChoice != null)
                {
                    responses.Add((new AvailableActionsResponse() { ChosenAction = floodChoice }, ActionPriorityLabel.FloodRescue));
                }
                if (nonWastefulActionTypes.Contains(PlayerActionType.InstallCorp))
                {
                    // Only the single top-ranked install is taken here, as a flood-rescue
                    // candidate.
                    var ranked = mCardStrategyHints.GetRankedCorpInstallOptions(mGameState, nonWastefulOptions, new RankedInstallFlags(true, true), 1, Log);
                    if (ranked.Count > 0)
                    {
                        responses.Add((new AvailableActionsResponse() { ChosenAction = ranked[0].Action }, ActionPriorityLabel.FloodRescue));
                    }
                }
            }
            mLogicContext = "Checking for ability to activate";
            // Every activate option the hints do not exclude is added, in option order.
            foreach (var aam in nonWastefulOptions.Where(lo => lo.Type == PlayerActionType.Activate))
            {
                if (!mCardStrategyHints.IsActionExcluded(mGameState, nonWastefulOptions, aam, new HashSet<For>()))
                {
                    Log("Deciding based on card strategy hint");
                    responses.Add((new AvailableActionsResponse() { ChosenAction = aam }, ActionPriorityLabel.Activate));                    
                }
            }
            mLogicContext = "Checking for way to score, trash Runner cards, or kill combo this turn";
            // A combined plan found this turn to score, trash Runner cards or kill outranks every
            // later stage.
            var scoreTrashKillResponse = mCardStrategyHints.GetBestScoreTrashKillResponseOrNull(mGameState);
            if (scoreTrashKillResponse != null)
            {
                Log("Best action for score/trash/kill combo this turn is " + BreadthFirstSearch.GetResponseAsString(scoreTrashKillResponse, mGameState.HACK_GetGameSession(), PlayerSide.Corporation));
                responses.Add((scoreTrashKillResponse as AvailableActionsResponse, ActionPriorityLabel.ScoreTrashKill));
            }
            else
            {
                Log("None found");
            }
            mLogicContext = "Checking for rare opportunity actions";
            // One entry per distinct card; options whose card lookup is null are dropped by
            // WhereNotNull.
            var nonWastefulActionCards = nonWastefulOptions.Select(nwo => mGameState.GetInstanceFromId(nwo.Card1Id)).Distinct().WhereNotNull();
            foreach (var nonWastefulActionCard in nonWastefulActionCards)
            {
                if (mCardStrategyHints.IsCardUsefulFor(mGameState, nonWastefulActionCard, For.RareOpportunityAction))
                {
                    Log($"Rare opportunity action card found: {nonWastefulActionCard}");
                    // For a useful card, its first non-wasteful option is the one added.
                    responses.Add((new AvailableActionsResponse() { ChosenAction = nonWastefulOptions.First(nwo => mGameState.GetInstanceFromId(nwo.Card1Id) == nonWastefulActionCard) }, ActionPriorityLabel.RareOpportunity));
                }
            }
            mLogicContext = "Considering purge action";
            if (nonWastefulActionTypes.Contains(PlayerActionType.Purge))
            {
                int upperPurgeThreshold = 10;
                int lowerPurgeThreshold = 2;
                foreach (var virusCard in mGameState.GetInstalledRunnerCards())
                {
                    // A fresh threshold between 2 and 10 inclusive is drawn for each installed
                    // Runner card: 11 counters always exceed it, while 3 counters only exceed a
                    // roll of 2.
                    int threshold = CapriceRandomExtensions.RandomInclusive(lowerPurgeThreshold, upperPurgeThreshold);
                    if (virusCard.VirusCounters > threshold)
                    {
                        // One purge response is added for every card over its threshold, so
                        // several cards can add several entries.
                        responses.Add((new AvailableActionsResponse() { ChosenAction = nonWastefulOptions.First((option) => (option.Type == PlayerActionType.Purge)) }, ActionPriorityLabel.Purge));
                    }
                }
            }
            mLogicContext = "Considering advance action";
            // Advancing is only considered when credit is judged sufficient by the first economy
            // check.
            if (sufficientCredit)
            {
                if (nonWastefulOptions.Any((aam) => aam.Type == PlayerActionType.Advance))
                {
                    var cardToAdvance = mCardStrategyHints.GetBestCardToAdvance(mGameState, nonWastefulOptions.Where((aam) => aam.Type == PlayerActionType.Advance).Select((aam) => mGameState.GetInstanceFromId(aam.Card1Id)).ToList(), false, true, Log);
                    if (cardToAdvance != null)
                    {
                        // The advance option chosen is the one whose card matches the hint's pick.
                        responses.Add((new AvailableActionsResponse() { ChosenAction = nonWastefulOptions.First((aam) => (aam.Type == PlayerActionType.Advance && aam.Card1Id == cardToAdvance.InstanceID)) }, ActionPriorityLabel.Advance));
                    }
                }
            }
            Log("Nothing to advance" + (sufficientCredit ? "" : " (can't afford it)"));
            if (nonWastefulActionTypes.Contains(PlayerActionType.InstallCorp))
            {
                mLogicContext = "Considering priority install";
                // All ranked installs are added with their own labels, since the limit passed here
                // is int.MaxValue.
                var availableInstallActions = mCardStrategyHints.GetRankedCorpInstallOptions(mGameState, nonWastefulOptions, new RankedInstallFlags(true, true), int.MaxValue, Log);
                if (availableInstallActions.Count > 0)
                {
                    responses.AddRange(availableInstallActions.Select((prio) => (new AvailableActionsResponse() { ChosenAction = prio.Action }, prio.Label)));
                }
                else
                {
                    Log("None found");
                }
                // Checks whether the current top response targets a central server while a
                // high-value card could be installed from that same central's zone; if so, the two
                // are compared by simulation.
                if (responses.Count > 0)
                {
                    var firstResponseServerId = responses[0].Item1.ChosenAction.ServerId;
                    var firstResponseServer = mGameState.GetServerByID(firstResponseServerId);
                    if (firstResponseServer != null && firstResponseServer is CentralServer)
                    {
                        // Are we taking ICE away from a Central server with an HVT in that same Central server's root that we can install?
                        CardInstanceZoneType zoneToInstallHVTFrom = CardInstanceZoneType.None;
                        // Maps the central server to the zone it holds cards in; any other server
                        // leaves None, which no card's zone will match.
                        if (firstResponseServer == mGameState.HQ)
                        {
                            zoneToInstallHVTFrom = CardInstanceZoneType.HQ;
                        } else if (firstResponseServer == mGameState.Archives)
                        {
                            zoneToInstallHVTFrom = CardInstanceZoneType.Archives;
                        } else if (firstResponseServer == mGameState.RnD)
                        {
                            zoneToInstallHVTFrom = CardInstanceZoneType.RnD;
                        }
                        // Looks for an install of a high-value target whose card sits in the
                        // matching central zone.
                        var installHVTResponse = responses.FirstOrDefault((rpr) => rpr.Item1.ChosenAction.Type == PlayerActionType.InstallCorp
                                                                                && mGameState.GetInstanceFromId(rpr.Item1.ChosenAction.Card1Id).Zone == zoneToInstallHVTFrom
                                                                                && mCardStrategyHints.IsHighValueTarget(mGameState, mGameState.GetInstanceFromId(rpr.Item1.ChosenAction.Card1Id)));
                        // FirstOrDefault returns the default tuple when nothing matches, so this
                        // comparison detects that no such install exists.
                        if (installHVTResponse != (null, default))
                        {
                            // Calculate best target response being AvailableActionsResponse, then reposition if it's better than the initial best response.
                            // Notice we didn't have to verify that there was ICE in that top-priority Central server at the beginning of this logic branch,
                            // because even if there wasn't any ICE it was still being targeted by priority logic & the above call re-checks it anyway.
                            mLogicContext = "Checking HVT install vs Central protection priority";
                            int hvtServerId = installHVTResponse.Item1.ChosenAction.ServerId;
                            var hvtServer = mGameState.GetServerByID(hvtServerId);
                            // Index 0 stores the outcome of the current top response and index 1
                            // the outcome of the high-value install, each simulated on its own
                            // copy.
                            double[] protectionValues = { 0, 0 };
                            for (int p = 0; p < protectionValues.Length; p++)
                            {
                                // Each pass gets a new copy, so the two choices are judged from
                                // the same starting state and the live game is never changed.
                                var session = mGameState.HACK_GetGameSession().CreateCopy(); // MAKE A COPY OF THE GAME, THIS IS CRITICAL
                                if (p == 0)
                                {
                                    // Choose Ice
                                    session.SubmitResponse(responses[0].Item1);
                                }
                                else
                                {
                                    // Choose HVT
                                    session.SubmitResponse(installHVTResponse.Item1);
                                }
                                // Both servers are read from the copied state after the response,
                                // so each value reflects the simulated outcome.
                                var compareICEServerProtectionValue = mCardStrategyHints.GetServerCurrentProtectionValue(session.GameState, session.GameState.GetServerByID(firstResponseServerId));
                                var compareHVTServerProtectionValue = mCardStrategyHints.GetServerCurrentProtectionValue(session.GameState, session.GameState.GetServerByID(hvtServerId));
                                var compareICEServerContentsValue = mCardStrategyHints.GetServerContentsValue(session.GameState, session.GameState.GetServerByID(firstResponseServerId));
                                var compareHVTServerContentsValue = mCardStrategyHints.GetServerContentsValue(session.GameState, session.GameState.GetServerByID(hvtServerId));
                                // We want the sum of the protection of both servers to be as high as possible
                                var compareProtectionValue = compareICEServerProtectionValue - compareICEServerContentsValue
                                                           + compareHVTServerProtectionValue - compareHVTServerContentsValue;
                                protectionValues[p] = compareProtectionValue;
                            }
                            Log($"Comparing Total Protection Scores: ICE on {firstResponseServer} ({protectionValues[0]:F2}) vs HVT to {((hvtServer == null) ? "new remote" : hvtServer.ToString())} ({protectionValues[1]:F2})");
                            // The install moves to the front only on a strictly higher total: 3.5
                            // against 3.0 reorders, while a tie keeps the original top response.
                            if (protectionValues[1] > protectionValues[0])
                            {
                                Log($"Reprioritising HVT install to {((hvtServer == null) ? "new remote" : hvtServer.ToString())} over ICE on {firstResponseServer}");
                                responses.Remove(installHVTResponse);
                                responses.Insert(0, installHVTResponse);
                            } else
                            {
                                Log("Priority is fine");
                            }
                        }
                    }
                }
            }
            mLogicContext = "Preparing economy options list";
            // Computed once and reused by the urgent, normal and fallback economy steps below.
            var economyChoice = GetBestMainPhaseEconomyOption(nonWastefulOptions);
            mLogicContext = "Checking economy";
            // Report shows the credit pool, the summed printed rez cost of unrezzed installed
            // cards and the highest printed cost in HQ, or [None] when HQ is empty.
            var financeReport = $" ({mGameState.CorpCredits}{Strings.CreditSymbol} in pool " +
                $"with {mGameState.GetInstalledCorpCards().Sum(ic => ic.IsRezzed ? 0 : ic.Info.Cost)} printed rez cost of unrezzed cards installed, " +
                $"and highest printed cost in hand is {(mGameState.HQ.Hand.Count > 0 ? (object)mGameState.HQ.Hand.OrderBy(c => c.Info.Cost).Last().Info.Cost : "[None]")} )";
            // Urgent economy depends on the first check, made with the true flag.
            if (!sufficientCredit)
            {
                Log("I am feeling poor" + financeReport);
                if (economyChoice != null)
                {
                    responses.Add((new AvailableActionsResponse() { ChosenAction = economyChoice }, ActionPriorityLabel.UrgentEconomy));
                }
            }
            // Second check with the false flag; here plain click-for-credit is never added, only a
            // better economy action.
            if (!mCardStrategyHints.IsSufficientEconomy(mGameState, PlayerSide.Corporation, false))
            {
                // economy as another option, it's something we can always do because we choose when it happens based on other actions
                if (economyChoice != null && economyChoice.Type != PlayerActionType.ClickForCredit)
                {
                    Log("Prioritising economy" + financeReport);
                    responses.Add((new AvailableActionsResponse() { ChosenAction = economyChoice }, ActionPriorityLabel.NormalEconomy));
                }
                else
                {
                    Log("Economy is a moderate priority" + financeReport);
                }
            }
            else
            {
                Log("Economy is not a high priority right now" + financeReport);
            }
            // if we don't have tons to do, and there is stuff in HQ that's not useful (Interns, Ghost Branch etc which would otherwise force us to clear hand), we should play/use/install it
            mLogicContext = "Checking space in hand";
            // Spare hand space triggers the dump when negative or when zero with more than one
            // click left: max 5 with 6 cards gives -1, 5 cards with 2 clicks qualifies, 5 cards
            // with 1 click does not.
            int corpSpareHandSize = mGameState.GetMaxHandSize(PlayerSide.Corporation) - mGameState.HQ.Hand.Count;
            if (corpSpareHandSize < 0 || (corpSpareHandSize == 0 && mGameState.GetRemainingClicks(PlayerSide.Corporation) > 1))
            {
                Log($"Got a lot of cards in hand (hand space = {corpSpareHandSize})");
                if (nonWastefulActionTypes.Contains(PlayerActionType.PlayEventOrOp))
                {
                    mLogicContext = "Considering non-priority play";
                    // Exclusion is checked against the full legal list rather than the
                    // non-wasteful one.
                    responses.AddRange(nonWastefulOptions
                        .Where(aam => aam.Type == PlayerActionType.PlayEventOrOp && !mCardStrategyHints.IsActionExcluded(mGameState, legalOptions, aam, new HashSet<For>()))
                        .Select(rpo => (new AvailableActionsResponse() { ChosenAction = rpo }, ActionPriorityLabel.NonPriorityPlay)));
                }
                if (nonWastefulActionTypes.Contains(PlayerActionType.InstallCorp))
                {
                    mLogicContext = "Considering non-priority install";
                    // Default flags produce a ranking that differs from the priority install
                    // stage, and every entry is labelled a non-priority install.
                    var availableInstallActions = mCardStrategyHints.GetRankedCorpInstallOptions(mGameState, nonWastefulOptions, default(RankedInstallFlags), int.MaxValue, Log);
                    if (availableInstallActions.Count > 0)
                    {
                        responses.AddRange(availableInstallActions.Select((rio) => (new AvailableActionsResponse() { ChosenAction = rio.Action }, ActionPriorityLabel.NonPriorityInstall)));
                    }
                    else
                    {
                        Log("None found");
                    }
                }
            }
            mLogicContext = "End of AvailableActionsRequest";
            // Any stage output wins; the steps below run only when every stage added nothing.
            if (responses.Count > 0) { return responses; }
            // fallbacks
            if (economyChoice != null)
            {
                Log("Not sure what to do");
                return new List<(AvailableActionsResponse, ActionPriorityLabel)>(){ (new AvailableActionsResponse() { ChosenAction = economyChoice }, ActionPriorityLabel.Fallback) }; // fallback to make 1 credit per click (or do something of lesser or unknown value if not) during single-click step of battle
            }
            var passAction = nonWastefulOptions.FirstOrDefault((action) => action.Type == PlayerActionType.PassPriority);
            if (passAction != null)
            {
                Log("Passing priority");
                return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (new AvailableActionsResponse() { ChosenAction = passAction }, ActionPriorityLabel.Fallback) };
            }
            mLogicContext = "Uncertain, general best decision until pass priority";
            var fallbackBestDecision = mCardStrategyHints.GetBestGeneralDecisionUntilPassPriority(PlayerSide.Corporation, mGameState, ProgressFunc);
            if (fallbackBestDecision != null)
            {
                return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (fallbackBestDecision as AvailableActionsResponse, ActionPriorityLabel.General) };
            }
            // Again, very unlikely, we know there's at least pass priority as an option, so choose randomly
            var optionsString = string.Join("; ", nonWastefulOptions.Select((opt) => opt.GetAvailableActionString(mGameState)));
            Log("AvailableActionsRequest unhandled, choosing at random from " + optionsString);
            // Random pick among the non-wasteful options as the final resort.
            return new List<(AvailableActionsResponse, ActionPriorityLabel)>() { (new AvailableActionsResponse() { ChosenAction = CapriceRandomExtensions.RandomEntry(nonWastefulOptions) }, ActionPriorityLabel.Random) };
        }

        /// <summary>
        /// Answers every non-action request by type: each case tries the strategy hints where it
        /// can, then falls back to a simple default (a search, random choice or the original
        /// order). An unknown request type throws.
        /// </summary>
        DecisionResponse GetOtherResponseInternal(DecisionRequest req, RulesStateMachine rulesStateMachine)
        {
            switch (req)
            {
                case SelectSimpleOptionRequest optionRequest:
                    // -1 means "not chosen yet"; each following block runs only while it stays
                    // negative, so the earliest successful block wins.
                    var chosenSimpleOptionIndex = -1;
                    var enabledOptions = new List<(int, string)>(); // index, display name
                    // Enabled options keep their original indices, so the chosen index always
                    // refers to the request's full Options list.
                    for (int i = 0; i < optionRequest.Options.Count; i++) { if (optionRequest.EnabledOptions[i]) { enabledOptions.Add((i, optionRequest.Options[i])); } }
                    // Exactly one enabled option with a required pick of one is forced.
                    if (enabledOptions.Count == 1 && optionRequest.Minimum == 1 && optionRequest.Maximum == 1)
                    {
                        chosenSimpleOptionIndex = enabledOptions[0].Item1;
                    }
                    if (chosenSimpleOptionIndex < 0)
                    {
                        // Mulligan prompts are recognised by the second enabled option's text;
                        // index 1 takes the mulligan and index 0 keeps the hand.
                        if (enabledOptions.Count == 2 && enabledOptions[1].Item2 == "Take a Mulligan")
                        {
                            mLogicContext = "Mulligan";
                            // Mulligan when fewer than two affordable ice are available, or when
                            // HQ holds more than two agendas, e.g. three agendas.
                            var tooFewIce = CardStrategyHints.GetAffordableIce(mGameState).Count < 2;
                            var tooManyAgendas = mGameState.HQ.Hand.Sum(c => c.Info.Type == CardType.Agenda ? 1 : 0) > 2;
                            if (tooFewIce)
                            {
                                Log("Didn't draw enough ice");
                            }
                            else if (tooManyAgendas)
                            {
                                Log("Drew too many agendas");
                            }
                            else
                            {
                                Log("This hand will do");
                            }
                            var takeMulligan = (tooFewIce || tooManyAgendas);
                            chosenSimpleOptionIndex = takeMulligan ? 1 : 0;
                        }
                    }
                    if (chosenSimpleOptionIndex < 0)
                    {
                        if (rulesStateMachine is ExecutionContext ec) // attempt to resolve if there's an ability
                        {
                            var abilityData = ec.AbilityActivation?.Data;
                            // Without ability data the index stays -1, so the action-procedure
                            // attempt below still runs.
                            if (abilityData != null)
                            {
                                chosenSimpleOptionIndex = mCardStrategyHints.GetBestCardAbilitySimpleOptionIndex(mGameState, abilityData, enabledOptions);
                            }
                            if (chosenSimpleOptionIndex > -1)
                            {
                                Log($"Choosing simple based on card hint for {abilityData.SourceCard} resolving");
                            }
                        }
                    }
                    if (chosenSimpleOptionIndex < 0)
                    {
                        if (rulesStateMachine is ActionProcedure ap) // attempt to resolve if there's an action e.g. play an asset or upgrade
                        {
                            var actionCard = ap.PendingAction?.Card1;
                            if (actionCard != null)
                            {
                                // Builds ability data around the pending action's card so the same
                                // option hint can be reused for plays such as assets or upgrades.
                                var abilityData = new AbilityInvocationData(mGameState, mGameState.HACK_GetTimingEngine()) { SourceCard = actionCard };
                                chosenSimpleOptionIndex = mCardStrategyHints.GetBestCardAbilitySimpleOptionIndex(mGameState, abilityData, enabledOptions);
                            }
                            if (chosenSimpleOptionIndex > -1)
                            {
                                Log($"Choosing simple based on card hint for {ap.PendingAction}");
                            }
                        }
                    }
                    if (chosenSimpleOptionIndex > -1)
                    {
                        return new SelectSimpleOptionResponse() { ChosenIndices = new List<int>() { chosenSimpleOptionIndex } };
                    }
                    var optionsString = string.Join("; ", enabledOptions.Select(tuple=>tuple.Item2));
                    Log("SimpleOptionRequest unhandled, running short BFS " + optionsString);
                    // very unlikely, what options do we have that we don't know about?
                    return GetGeneralBestDecisionUntilPassPriority();
                case ChooseCardsRequest cardsRequest:
                    // A hint answer takes priority; random choice is only used when it returns
                    // null.
                    var chosenBestCardsResponse = mCardStrategyHints.GetBestChooseCardsResponseOrNull(mGameState, rulesStateMachine, cardsRequest);
                    if (chosenBestCardsResponse != null) { return chosenBestCardsResponse; }
                    if (cardsRequest.Constraints == null || cardsRequest.Constraints.Count == 0)
                    {
                        if (cardsRequest.AllowDuplicates)
                        {
                            Log("ChooseCardsRequest nonunique unhandled, choosing at random");
                            // An empty option list returns an empty choice instead of drawing from
                            // nothing.
                            return new ChooseCardsResponse() { ChosenCards = cardsRequest.OptionIds.Count > 0 ? CapriceRandomExtensions.RandomNonUniqueList(cardsRequest.OptionIds, cardsRequest.MinToChoose, cardsRequest.MaxToChoose) : new List<int>() };
                        }
                        Log($"ChooseCardsRequest unique unhandled (Min {cardsRequest.MinToChoose}, Max {cardsRequest.MaxToChoose}, Reason {cardsRequest.Reason}), choosing at random");
                        return new ChooseCardsResponse() { ChosenCards = CapriceRandomExtensions.RandomUniqueList(cardsRequest.OptionIds, cardsRequest.MinToChoose, cardsRequest.MaxToChoose) };
                    }
                    Log("ChooseCardsRequest with constraints unhandled, choosing at random");
                    // Only the first constraint is used: random indices are drawn without repeats
                    // and kept while the running sum stays within the maximum, until the minimum
                    // is reached or indices run out.
                    int targetMin = cardsRequest.Constraints[0].MinimumSum, targetMax = cardsRequest.Constraints[0].MaximumSum, currentSum = 0;
                    var optionIndices = Enumerable.Range(0, cardsRequest.Constraints[0].Weights.Count).ToList();
                    var ccr = new ChooseCardsResponse() { ChosenCards = new List<int>() };
                    while (currentSum < targetMin && optionIndices.Count > 0)
                    {
                        int index = CapriceRandomExtensions.RandomEntry(optionIndices);
                        optionIndices.Remove(index);
                        int value = cardsRequest.Constraints[0].Weights[index];
                        // E.g. weights 3, 2, 4 with min 5 and max 6: drawing 4 gives sum 4, then 3
                        // is skipped (7 > 6), then 2 brings the sum to 6 and the loop stops.
                        if (currentSum + value <= targetMax)
                        {
                            currentSum += value;
                            ccr.ChosenCards.Add(cardsRequest.OptionIds[index]);
                        }
                    }
                    return ccr;
                case JackOutOrContinueDecisionRequest _:
                    // Jack out or continue is a plain coin flip.
                    return new JackOutOrContinueDecisionResponse() { Choice = CapriceRandomExtensions.mRng.Next(2) == 0 ? JackOutDecision.JackOut : JackOutDecision.Continue };
                case NumericDecisionRequest numericDecisionRequest:
                    // Try from abilityData
                    if (rulesStateMachine is ExecutionContext rsmec)
                    {
                        var abilityData = rsmec.AbilityActivation?.Data;
                        if (abilityData != null)
                        {
                            // The hint returns -1 when it has no opinion, which falls through to
                            // the trace or random logic.
                            int chosenValue = mCardStrategyHints.GetBestCardAbilityNumericChoice(mGameState, abilityData, numericDecisionRequest.Minimum, numericDecisionRequest.Maximum, numericDecisionRequest.MaxRunnerLinkIfTracing);
                            if (chosenValue > -1)
                            {
                                Log("Choosing based on card hint");
                                return new NumericDecisionResponse() { Value = chosenValue };
                            }
                        }
                    }
                    if (mGameState.TraceState == TraceState.CorpDeclare)
                    {
                        Log($"Deciding trace spend up to a maximum of {numericDecisionRequest.Maximum} (Base Strength: {mGameState.TraceBaseStrength}, Max Link: {numericDecisionRequest.MaxRunnerLinkIfTracing})");
                        if (numericDecisionRequest.Minimum != 0)
                        {
                            throw new NotImplementedException("Need to handle zero minimum Corp trace spend");
                        }
                        // Credits needed to beat the Runner's maximum link: link 4 against base
                        // strength 3 gives 4 - 3 + 1 = 2, while link 2 against base 3 gives 0 and
                        // nothing is spent.
                        int spendThreshold = numericDecisionRequest.MaxRunnerLinkIfTracing - mGameState.TraceBaseStrength + 1;
                        if (spendThreshold > 0)
                        {
                            // If even the maximum spend cannot reach the threshold, spending is
                            // pointless and nothing is paid.
                            if (spendThreshold > numericDecisionRequest.Maximum)
                            {
                                Log("Even spending max credits still wouldn't ensure trace success, might as well save the credits");
                                return new NumericDecisionResponse() { Value = 0 };
                            }
                            // On a copy, the threshold is paid, the next numeric request is
                            // answered with its maximum, and priority is passed for as long as
                            // passing is offered.
                            var session = mGameState.HACK_GetGameSession().CreateCopy();
                            session.SubmitResponse(new NumericDecisionResponse() { Value = spendThreshold });
                            var newReq = session.GetCurrentRequest() as NumericDecisionRequest;
                            session.SubmitResponse(new NumericDecisionResponse() { Value = newReq.Maximum });
                            while (true)
                            {
                                var nextReq = session.GetCurrentRequest() as AvailableActionsRequest;
                                if (nextReq == null) { break; }
                                if (!nextReq.Actions.Any((a) => a.Type == PlayerActionType.PassPriority)) { break; }
                                session.SubmitResponse(new AvailableActionsResponse() { ChosenAction = nextReq.Actions.First((a) => a.Type == PlayerActionType.PassPriority) });
                            }
                            // Paying happens only when the simulation ends with no pending request
                            // and the Corporation as winner; any other outcome keeps the credits.
                            if (session.GetCurrentRequest() == null && session.GameState.HACK_GetTimingEngine().GetMatchWinner() == PlayerSide.Corporation)
                            {
                                Log("Paying will lead to game win, so will pay!");
                                return new NumericDecisionResponse() { Value = spendThreshold };
                            }
                            Log("Not sure how impactful this is going to be...might save my credits");
                            return new NumericDecisionResponse() { Value = 0 };
                        }
                        Log("Runner already can't meet trace, no need to spend");
                        return new NumericDecisionResponse() { Value = 0 };
                    }
					Log("NumericDecisionRequest unhandled, choosing at random");
					// Next's upper bound is exclusive, so adding 1 makes the random value cover
					// the full Minimum to Maximum range.
					return new NumericDecisionResponse() { Value = CapriceRandomExtensions.mRng.Next(numericDecisionRequest.Minimum, numericDecisionRequest.Maximum + 1) };
				case SelectServerRequest selectServerRequest:
                    // Ability data comes only from a resolving ability; without it the choice is
                    // random.
                    AbilityInvocationData abilityData2 = null;
                    if (rulesStateMachine is ExecutionContext rsmec2)
                    {
                        abilityData2 = rsmec2.AbilityActivation?.Data;
                    }
                    if (abilityData2 != null)
                    {
                        var possibleServers = selectServerRequest.OptionIds.Select(sid => mGameState.GetServerByID(sid)).ToList();
                        var bestServer = mCardStrategyHints.GetBestCardAbilityServer(mGameState, abilityData2, possibleServers);
                        // A null best server is accepted only when one of the option ids itself
                        // looked up to null, and is answered with -1.
                        if (possibleServers.Contains(bestServer))
                        {
                            Log("Choosing based on card hint");
                            return new SelectServerResponse() { Choice = bestServer == null ? -1 : bestServer.InstanceID };
                        }
                    }
                    Log("SelectServerRequest unhandled, choosing at random");
                    return new SelectServerResponse() { Choice = CapriceRandomExtensions.RandomEntry(selectServerRequest.OptionIds) };
				case ChooseNextAccessRequest chooseNextAccessRequest:
					// The access type is random; a known card id is drawn only when the KnownCard
					// type is chosen, otherwise -1 is sent.
					NextAccessChoiceType accessChoiceType = CapriceRandomExtensions.RandomEntry(chooseNextAccessRequest.AvailableTypes);
                    int knownCardId = -1;
                    if (accessChoiceType == NextAccessChoiceType.KnownCard)
                    {
                        knownCardId = CapriceRandomExtensions.RandomEntry(chooseNextAccessRequest.KnownCardIds);
                    }
					return new ChooseNextAccessResponse { ChoiceType = accessChoiceType, KnownCardId = knownCardId };
				case SelectCreditSourcesRequest selectCreditSourcesRequest:
					// Credit source selection is handed entirely to the hints.
					return mCardStrategyHints.GetBestSelectCreditSourcesResponse(mGameState, selectCreditSourcesRequest, logFunc: Log);
                case SelectSubroutinesRequest selectSubroutinesRequest:
                    return mCardStrategyHints.GetBestSubroutineToResolve(mGameState, rulesStateMachine, selectSubroutinesRequest);
                case SelectCardNameRequest selectCardNameRequest:
					// A restriction of None allows any card type; prohibited titles are then
					// removed and a random distinct title is picked.
					var cardsList = mCardDatabase.GetSupportedCards().Where((ci) => { return selectCardNameRequest.CardTypeRestriction == CardType.None || (selectCardNameRequest.CardTypeRestriction == ci.Type); });
					cardsList = cardsList.Where((ci) => { return selectCardNameRequest.ProhibitedCardNames == null || !selectCardNameRequest.ProhibitedCardNames.Contains(ci.Title); });
					var cardNamesList = cardsList.Select((ci) => ci.Title).Distinct().ToList();
					return new SelectCardNameResponse() { Name = CapriceRandomExtensions.RandomEntry(cardNamesList) };
                case ChooseCardTypeRequest chooseCardTypeRequest:
                    {
                        CardType bestType = CardType.None;
                        AbilityInvocationData abilityData = null;
                        if (rulesStateMachine is ExecutionContext rsmec3)
                        {
                            abilityData = rsmec3.AbilityActivation?.Data;
                        }
                        if (abilityData != null)
                        {
                            // The hint returns None when it has no preference, which leads to the
                            // random fallback.
                            bestType = mCardStrategyHints.GetBestCardTypeOrNone(new AbilityHintData(mGameState, abilityData));
                            if (bestType != CardType.None)
                            {
                                return new ChooseCardTypeResponse() { Choice = bestType };
                            }
                        }
                        Log("ChooseCardTypeRequest unhandled, choosing at random");
                        // The random pick draws from every value of the CardType enum, None
                        // included.
                        return new ChooseCardTypeResponse() { Choice = CapriceRandomExtensions.RandomEntry(new List<CardType>((CardType[])Enum.GetValues(typeof(CardType)))) };
                    }

                case OrderCardsRequest orderCardsRequest:
                    {
                        AbilityInvocationData abilityData = null;
                        if (rulesStateMachine is ExecutionContext rsmec4)
                        {
                            abilityData = rsmec4.AbilityActivation?.Data;
                        }
                        if (abilityData != null)
                        {
                            var cardsForOrder = mGameState.GetInstanceListFromIds(orderCardsRequest.CardIds);
                            // Minimum and maximum are both the full card count, so the hint must
                            // order every card.
                            var chosenCardOrder = mCardStrategyHints.GetBestCardOrderOrNull(new CardChoiceForAbilityHintData(mGameState, cardsForOrder, abilityData, cardsForOrder.Count, cardsForOrder.Count, PlayerSide.Corporation));
                            if (chosenCardOrder != null)
                            {
                                return new OrderCardsResponse() { OrderedCardIds = chosenCardOrder.Select((c) => c.InstanceID).ToList() };
                            }
                        }
                        Log("OrderCardsRequest unhandled, leaving original order");
                        // Without a hint the cards stay in the order they were given.
                        return new OrderCardsResponse() { OrderedCardIds = orderCardsRequest.CardIds.ToList() };
                    }

                case GroupCardsRequest groupCardsRequest:
                    {
                        Log("GroupCardsRequest unhandled, choosing random legal grouping");
                        return CapriceGroupCardsHelper.BuildResponse(groupCardsRequest);
                    }

                default:
                    throw new Exception($"Didn't handle {req}");
            }
        }

        /// <summary>
        /// Entry point for every request aimed at the Corporation; archives the log, updates the
        /// history cache, checks the cached path, then chooses, may replace, logs and records the
        /// decision.
        /// </summary>
        public DecisionResponse GetResponse(DecisionRequest req)
        {
            // Requests for Both sides are accepted alongside Corporation ones.
            if (req.DecidingPlayer != PlayerSide.Corporation && req.DecidingPlayer != PlayerSide.Both)
            {
                throw new Exception("Corp AI was called when it is not Corp's turn to act");
            }

            // The recent log is copied before clearing, so the archived entry survives the Clear
            // below.
            var currentRecentLog = mRecentLog.ToList();
            mArchivedLog.Add(currentRecentLog);
            mRecentLog.Clear();

            // Update game state history cache
            if (mGameState.TurnNumber > mStrategyStateCache.Turns)
            {
                List<History> allTurnHistories = new List<History>();
                // One slot per turn from 0 to the current turn number, so turn numbers index the
                // list directly.
                for (int i = 0; i < mGameState.TurnNumber + 1; i++) { allTurnHistories.Add(null); }
                // Walks back from the live session while sessions are newer than the cached turns;
                // the first session met for a turn is its latest, so that turn's history comes
                // from it.
                for (var session = mGameState.HACK_GetGameSession(); session != null && session.GameState.TurnNumber > mStrategyStateCache.Turns; session = session.GetPreviousSession())
                {
                    if (allTurnHistories[session.GameState.TurnNumber] == null)
                    {
                        allTurnHistories[session.GameState.TurnNumber] = session.GameState.LastTurnHistory;
                    }
                }
                // Histories are added in ascending turn order: with 3 cached turns and turn 5 now,
                // turns 4 and 5 are added, and only turn 4 is logged as catch-up.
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
                Log($"Current Turn: {mGameState.TurnNumber}"); // this is the first time we log for a new turn
            }

            // Check cached response
            if (mCardStrategyHints.CorpPathCache != null)
            {
                mLogicContext = "Checking for cached score/trash/kill path";
                // A cached path is dropped when HQ holds any title missing from the hand it was
                // planned with.
                bool invalidateBecauseHQChanged = mGameState.HQ.Hand.Select((c) => c.Info.Title).Any((t) => !mCardStrategyHints.CorpPathCache.HQHand.Contains(t));
                if (invalidateBecauseHQChanged)
                {
                    Log("Resetting cached path due to new information (HQ hand updated)");
                    mCardStrategyHints.CorpPathCache = null;
                }
                else
                {
                    // The path is followed only if it still validates against the live session and
                    // has a node left; its first response is returned at once, before the usual
                    // ranking and recording.
                    if (CardStrategyHints.ValidateAndTrimPath(mGameState.HACK_GetGameSession(), mCardStrategyHints.CorpPathCache.BFSNodes, out string failureReason, 0, 0) && mCardStrategyHints.CorpPathCache.BFSNodes.Count > 0)
                    {
                        LastResponse = mCardStrategyHints.CorpPathCache.BFSNodes[0].Response;
                        Log("Following cached score/trash/kill path: " + BreadthFirstSearch.GetResponseAsString(LastResponse, mGameState.HACK_GetGameSession(), PlayerSide.Corporation));
                        return LastResponse;
                    }
                    Log("Cached path no longer suitable: " + failureReason);
                    mCardStrategyHints.CorpPathCache = null;
                }
            }

            // Cleared after the cache check so the score/trash/kill stage recomputes from the
            // current state.
            mCardStrategyHints.CorpCachedScoreTrashKillResponses.Clear(); // we will recalculate should they be required

            mLogicContext = "";

            var stateStack = mGameState.HACK_GetTimingEngine().DEBUG_GetStateStack();
            if (stateStack.Count < 1)
            {
                throw new Exception("State stack is empty"); // very unlikely
            }
            // The last entry of the state stack is the current rules state machine, which later
            // hints inspect.
            var rulesStateMachine = stateStack[stateStack.Count - 1];
            Log("Hand: " + string.Join(", ", mGameState.HQ.Hand.Select(card => card.ToString())));

            DecisionResponse chosenDecision = null;
            List<AvailableActionModel> legalOptions = null;
            List<AvailableActionModel> nonWastefulOptions = null;
            List<(AvailableActionsResponse, ActionPriorityLabel)> rankedResponses = new List<(AvailableActionsResponse, ActionPriorityLabel)>();
            if (req is AvailableActionsRequest aareq)
            {
                legalOptions = aareq.Actions.Where(aam => aam.Type != PlayerActionType.Wish).ToList();
                // Cards in HQ referenced by options are checked for duplicates; options for
                // excluded instances are removed so identical cards are evaluated once.
                var duplicateCheckCardInstances = legalOptions.Select(aam => mGameState.GetInstanceFromId(aam.Card1Id)).Where(c => c != null && c.Zone == CardInstanceZoneType.HQ).Distinct().ToList();
                var hqExcludedIds = CardStrategyHints.GetDuplicateInstanceIdsToExclude(duplicateCheckCardInstances);
                if (hqExcludedIds.Count > 0)
                {
                    legalOptions = legalOptions.Where(aam => !hqExcludedIds.Contains(aam.Card1Id)).ToList();
                }
                // filter out multiple install options that are identical apart from unrezzed/rezzed, since we are only interested in versions Corp plans to play either unrezzed or rezzed
                legalOptions.RemoveAll(aam => aam.Type == PlayerActionType.InstallCorp && !aam.FaceUp && legalOptions.Any(other => other.Type == PlayerActionType.InstallCorp && other.FaceUp && other.Card1Id == aam.Card1Id && other.ServerId == aam.ServerId && other.Card2Id == aam.Card2Id));
                // filter out certain wasteful choices so we can complete the action/turn fast
                mLogicContext = "Pre-checking wastefulness";
                Log($"from {legalOptions.Count} legal options");
                // Options without a card (Card1Id -1) are always kept; others must pass the basic
                // check and not be excluded for any purpose.
                nonWastefulOptions = legalOptions.Where(aam => aam.Card1Id == -1 || (mCardStrategyHints.IsBasicWastefulActivateCheckPassed(mGameState, aam) && !mCardStrategyHints.IsActionExcluded(mGameState, legalOptions, aam, CardStrategyHints.GetAllPurposes()))).ToList();
                // If every legal option is wasteful, all legal options are used so something can
                // still be chosen.
                if (legalOptions.Count > 0 && nonWastefulOptions.Count < 1)
                {
                    // oh no, we need to do something despite being wasteful, fall back to any of the legal options
                    Log("Oh no! All options are wasteful. Oh well.");
                    nonWastefulOptions = legalOptions;
                }
                mLogicContext = "";
                rankedResponses = GetAvailableActionsResponseInternal(aareq, nonWastefulOptions, rulesStateMachine, hqExcludedIds);
                if (rankedResponses.Count > 0)
                {
                    chosenDecision = rankedResponses.First().Item1;
                }
                else
                {
                    // An empty ranking returns null without logging or recording a response.
                    return null; // no responses left, probably we are out of focus and the runner is timing out
                }
            }
            else
            {
                chosenDecision = GetOtherResponseInternal(req, rulesStateMachine);
            }

            string message = chosenDecision.ToString();
            if (chosenDecision is AvailableActionsResponse aar) // For AvailableActionsRequest, chosenDecision is an AvailableActionsResponse
            {
                message = aar.ChosenAction.GetAvailableActionString(mGameState) + (aar.ChosenAction.Type == PlayerActionType.Rez ? $" in {mGameState.GetInstanceFromId(aar.ChosenAction.Card1Id).Server}" : "");
                var orderedDecisions = CardStrategyHints.GetRankedActionsFromRankedResponses(mGameState, legalOptions, rankedResponses);
                // When the top entry is a score/trash/kill plan no replacement is sought;
                // otherwise every other non-wasteful option may stand in.
                var orderedDecisionsMinusSelection = orderedDecisions.Count > 0 && orderedDecisions.First().Item2 != ActionPriorityLabel.ScoreTrashKill ? nonWastefulOptions.Where(nwo => nwo != aar.ChosenAction).ToList() : new List<AvailableActionModel>(); // if our chosen decision was score/trash/kill we won't check for replacements
                // Bounded by the candidate count; each pass may replace again, moving the new
                // choice to the front as ActionReplacement and removing it from its old place.
                for (int i = 0; i < orderedDecisionsMinusSelection.Count; i++) // we check multiple times because often a detailed card evaluation of, for example, an install action we replaced getting even more optimised by another action (e.g. Eli4 and Bell City)
                {
                    var replacement = mCardStrategyHints.GetBestActionInsteadOf(mGameState, orderedDecisionsMinusSelection, orderedDecisions);
                    if (replacement == null) { break; }
                    aar = new AvailableActionsResponse() { ChosenAction = replacement };
                    orderedDecisions = new List<(AvailableActionModel, ActionPriorityLabel)>() { (aar.ChosenAction, ActionPriorityLabel.ActionReplacement) }.Concat(orderedDecisions.Where(ram => ram.Item1 != aar.ChosenAction)).ToList();
                }
                // Reference comparison: it differs only when the loop created a replacement
                // response.
                if (chosenDecision != aar)
                {
                    chosenDecision = aar;
                    Log("But it might be better to do this first");
                    message += " replaced by " + aar.ChosenAction.GetAvailableActionString(mGameState) + (aar.ChosenAction.Type == PlayerActionType.Rez ? $" in {mGameState.GetInstanceFromId(aar.ChosenAction.Card1Id).Server}" : "");
                }
                message += " (full list of ranked options: " + string.Join(", ", orderedDecisions.Select((ra) => ra.Item1.GetAvailableActionString(mGameState) + " for " + ra.Item2.ToString())) + ")";
                // The final ranking, with any replacement first, is given to the hints.
                mCardStrategyHints.CorpLastRankedActionModels = orderedDecisions;
            }
            else if (chosenDecision is SelectSimpleOptionResponse csor && req is SelectSimpleOptionRequest ssor)
            {
                // The first chosen index is shown using its option text.
                message = ssor.Options[csor.ChosenIndices[0]];
            }
            else if (req is ChooseCardsRequest && chosenDecision is ChooseCardsResponse cor)
            {
                message = string.Join(", ", cor.ChosenCards.Select((card) => { return mGameState.GetInstanceFromId(card)?.Info.Title + (mGameState.GetInstanceFromId(card)?.Server != null ? $" in {mGameState.GetInstanceFromId(card)?.Server}" : "") + (mGameState.GetInstanceFromId(card)?.HostParent != null ? $" on {mGameState.GetInstanceFromId(card)?.HostParent}" + (mGameState.GetInstanceFromId(card)?.HostParent?.Server != null ? $" in {mGameState.GetInstanceFromId(card)?.HostParent?.Server}" : "") : ""); }));
            }
            else if (chosenDecision is SelectCreditSourcesResponse cds)
            {
                message = "Use " + string.Join(", ", cds.ChosenSources.Select(s => s.Amount + " credits from " + (s.Type == CreditSourceType.Card ? (object)mGameState.GetInstanceFromId(s.CardId) : (object)s.Type)));
            }
            else if (chosenDecision is NumericDecisionResponse ndr && req is NumericDecisionRequest ndr2)
            {
                message = "Choose " + ndr.Value;
            }
            else if (chosenDecision is SelectSubroutinesResponse ssr && req is SelectSubroutinesRequest ssr2)
            {
                var selectedSubroutinesText = new List<string>();
                for (int i = 0; i < ssr.ChosenIndices.Count; i++)
                {
                    // Chosen cards and subroutine indices are paired by position.
                    var selectedCard = mGameState.GetInstanceFromId(ssr.ChosenCards[i]);
                    selectedSubroutinesText.Add(selectedCard.GetFinalSubroutineTextList()[ssr.ChosenIndices[i]] + " on " + selectedCard.Info.Title);
                }
                message = "Choose " + string.Join(", ", selectedSubroutinesText);
            }
            else if (chosenDecision is ChooseCardTypeResponse cctr)
			{
				message = $"Choose '{cctr.Choice}' card type";
			}
			else if (chosenDecision is GroupCardsResponse gcr)
            {
                message = "Groups: [" + string.Join("; ", gcr.OrderedGroups.Select((g) => "{" + string.Join(", ", g.Select((c) => mGameState.GetInstanceFromId(c)?.Info.Title)) + "}")) + "]";
            }
            else if (chosenDecision is OrderCardsResponse ocr)
            {
                message = "Choose order " + string.Join(", ", mGameState.GetInstanceListFromIds(ocr.OrderedCardIds));
            }
            else if (chosenDecision is SelectServerResponse ssr3)
            {
                message = $"Choose {mGameState.GetServerByID(ssr3.Choice)}";
            }
			else
			{
				throw new NotImplementedException($"Need to handle output for response type: {chosenDecision}");
			}
			
            // Logged into mRecentLog, so it lands in the archive entry added by the next call.
            Log($"[Response to {req}] {message}");
            LastResponse = chosenDecision;
            // The hints also receive the response, alongside LastResponse.
            mCardStrategyHints.CorpLastResponse = chosenDecision;
            return chosenDecision;
        }
    }
}
