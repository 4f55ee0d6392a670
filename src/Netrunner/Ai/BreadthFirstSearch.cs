/*
 * GetBestActions drives the search. A root node wraps the given session, and a queue holds the
 * nodes awaiting Expand. Expand asks GetCandidateResponses for a pruned set of responses to the
 * current request, applies each to a copied session through CreateChildSession, and enqueues
 * children that are new by transposition key and not terminal. Once the budget is spent, Evaluate
 * backs leaf values up the tree. GetBestChild then follows the best children from the root into a
 * RunPath, whose stat changes compare the first and last states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    /// <summary>
    /// Explores the responses to the requests of a game session breadth first, each on its own copy of the session,
    /// until the node budget or the depth limit is reached, then scores the leaves with the given value function and
    /// returns the best line of play (best for the searching player at its own decisions, worst at the other's).
    /// </summary>
    public class BreadthFirstSearch
    {
        /// <summary>
        /// None writes nothing, Concise writes one summary line for the chosen path, and Verbose
        /// writes that line plus the whole tree.
        /// </summary>
        public enum LogMode
        {
            None,
            Concise,
            Verbose
        }

        /// <summary>
        /// Receives the task id and the fraction of the expansion budget used after each Expand,
        /// then 1.0 when the search ends.
        /// </summary>
        public Action<int, float> ProgressFunc;
        /// <summary>
        /// When false, jacking out is never a candidate, so runs always continue.
        /// </summary>
        public bool AllowJackOut = true;
        /// <summary>
        /// Filters action candidates at the root node. It receives the state, the action, and the
        /// whole action list with Wish actions removed. A null delegate accepts every action.
        /// </summary>
        public Func<CGameState, AvailableActionModel, List<AvailableActionModel>, bool> ValidRootAction;
        /// <summary>
        /// The same filter, applied to actions below the root.
        /// </summary>
        public Func<CGameState, AvailableActionModel, List<AvailableActionModel>, bool> ValidNonRootAction;
        /// <summary>
        /// Rejects card choices by state, chosen ids and request reason; it is applied only to
        /// ChooseCardsResponse candidates.
        /// </summary>
        public Func<CGameState, List<int>, ChooseCardsRequestReason, bool> ValidCards;

        private readonly PlayerSide mSearchingPlayer;
        private readonly CardDatabase mCardDatabase;
        private readonly CardStrategyHints mCardStrategyHints;
        private readonly int mMaxNodes;
        private readonly int mMaxDepth;
        /// <summary>
        /// Marks a child as succeeded right after its response is applied; Evaluate carries the
        /// flag up through chosen children.
        /// </summary>
        private readonly DecisionLogic mCheckSuccess;
        /// <summary>
        /// Keeps a new, non-duplicate child from being expanded while still scoring it as a leaf.
        /// </summary>
        private readonly DecisionLogic mCheckTerminal;
        /// <summary>
        /// Scores a leaf from its session, the response that led to it, and its success flag.
        /// </summary>
        private readonly GameSession.AiEvalFuncDelegate mCalculateValue;
        private readonly LogMode mLogMode;
        /// <summary>
        /// Reset for every search and numbers nodes in creation order, so its final value is the
        /// number of nodes created.
        /// </summary>
        private int mNextNodeId;

        /// <summary>
        /// Shared by all instances and advanced with Interlocked, so each GetBestActions call
        /// reports progress under its own id.
        /// </summary>
        private static int sNextTaskId = 0;

        public BreadthFirstSearch(PlayerSide searchingPlayer, CardDatabase cardDatabase, CardStrategyHints cardStrategyHints,
            int maxNodes, int maxDepth,
            DecisionLogic checkSuccess,
            DecisionLogic checkTerminal,
            GameSession.AiEvalFuncDelegate calculateValue,
            LogMode logMode)
        {
            mSearchingPlayer = searchingPlayer;
            mCardDatabase = cardDatabase;
            mCardStrategyHints = cardStrategyHints;
            mMaxNodes = maxNodes;
            mMaxDepth = maxDepth;
            mCheckSuccess = checkSuccess;
            mCheckTerminal = checkTerminal;
            mCalculateValue = calculateValue;
            mLogMode = logMode;
        }

        /// <summary>
        /// The two credit modifications do not change the search; they are only copied onto the
        /// returned RunPath. If the root gets no children, the result has an empty path and default
        /// stat changes.
        /// </summary>
        public RunPath GetBestActions(GameSession session, int modificationToCorpSimulationCredits = 0, int modificationToRunnerCredits = 0)
        {
            int taskId = Interlocked.Increment(ref sNextTaskId);

            // Hints consulted while searching may not start searches of their own
            bool newTreesWereAllowed = mCardStrategyHints.AreNewTreesAllowed;
            mCardStrategyHints.PreventNewTrees();
            try
            {
                // The root has no response and no parent, and is attributed to the searching
                // player.
                mNextNodeId = 0;
                var root = new BFSNode(mNextNodeId++, session, null, mSearchingPlayer, null);
                // The root's key is registered, so a child that returns to the starting state
                // becomes a transposition of the root.
                var visited = new Dictionary<ulong, BFSNode>();
                visited[GetTranspositionKey(session)] = root;

                var frontier = new Queue<BFSNode>();
                frontier.Enqueue(root);
                int expanded = 0;
                // The budget counts expansions, not nodes. One Expand can add many children, so
                // with mMaxNodes 100 there are at most 100 Expand calls, but mNextNodeId can end
                // far higher.
                while (frontier.Count > 0 && expanded < mMaxNodes)
                {
                    Expand(frontier.Dequeue(), frontier, visited);
                    expanded++;
                    ProgressFunc?.Invoke(taskId, (float)expanded / mMaxNodes);
                }
                // Nodes still queued when the budget runs out become Unexpanded leaves and are
                // scored like any other leaf.
                foreach (var unexpanded in frontier)
                {
                    unexpanded.LeafReason = BFSNode.NodeLeafReason.Unexpanded;
                }

                // Without children nothing is evaluated, and the path loop below adds nothing.
                if (root.Children.Count > 0)
                {
                    Evaluate(root, new HashSet<BFSNode>(), new HashSet<BFSNode>());
                }

                var result = new RunPath(session.GameState)
                {
                    ModificationToCorpCredits = modificationToCorpSimulationCredits,
                    ModificationToRunnerCredits = modificationToRunnerCredits,
                };
                // The path excludes the root and follows the best child at each level down to a
                // leaf.
                var node = root;
                while (node.Children.Count > 0)
                {
                    node = GetBestChild(node);
                    result.BFSNodes.Add(node);
                }

                if (result.BFSNodes.Count > 0)
                {
                    var startState = session.GameState;
                    var endState = node.Session.GameState;
                    // Sums AmountSuccessful over the DamageRecord entries added along the path;
                    // CountSince still counts a path that crosses into the next turn.
                    result.Damage = CountSince<DamageRecord>(startState, endState, dr => dr.AmountSuccessful);
                    // Each change is end minus start, so spent clicks give a negative
                    // RunnerClickChange.
                    result.RunnerClickChange = endState.GetRemainingClicks(PlayerSide.Runner) - startState.GetRemainingClicks(PlayerSide.Runner);
                    result.RunnerCreditChange = endState.RunnerCredits - startState.RunnerCredits;
                    result.TagChange = endState.Tags - startState.Tags;
                    result.RunnerScoreChange = endState.RunnerScore - startState.RunnerScore;
                }

                ProgressFunc?.Invoke(taskId, 1.0f);
                Log(session, root, result, expanded);
                return result;
            }
            finally
            {
                // Prevention is lifted only if it was off on entry, so a search started while
                // trees were already blocked leaves them blocked. Because this is in finally, it
                // also runs when the search throws.
                if (newTreesWereAllowed)
                {
                    mCardStrategyHints.AllowNewTrees();
                }
            }
        }

        private void Expand(BFSNode node, Queue<BFSNode> frontier, Dictionary<ulong, BFSNode> visited)
        {
            var request = node.Session.GetCurrentRequest();
            // No pending request, or an ended match, makes the node a terminal leaf, even at the
            // root.
            if (request == null || node.Session.TimingEngine.GetMatchState() == MatchState.Ended)
            {
                node.LeafReason = BFSNode.NodeLeafReason.Terminal;
                return;
            }
            // Depth is checked before any responses are generated, so nodes at mMaxDepth stay
            // leaves without copying sessions.
            if (node.Depth >= mMaxDepth)
            {
                node.LeafReason = BFSNode.NodeLeafReason.DepthLimit;
                return;
            }

            var responses = GetCandidateResponses(node, request);
            if (responses.Count == 0)
            {
                node.LeafReason = BFSNode.NodeLeafReason.Childless;
                return;
            }

            foreach (var response in responses)
            {
                var childSession = CreateChildSession(node.Session, response);
                // Every child records the request's DecidingPlayer; GetBestChild reads it from the
                // first child to choose between maximising and minimising.
                var child = new BFSNode(mNextNodeId++, childSession, response, request.DecidingPlayer, node);
                node.Children.Add(child);
                // Success is marked before the transposition check, so a duplicate child still
                // carries its own flag into evaluation.
                if (mCheckSuccess(childSession, response))
                {
                    child.Succeeded = true;
                }

                // A child whose key was already seen stays in the parent's Children but is not
                // expanded. It points at the first node with that key, which lists its duplicates,
                // and Evaluate later borrows that node's value.
                var key = GetTranspositionKey(childSession);
                if (visited.TryGetValue(key, out var original))
                {
                    child.LeafReason = BFSNode.NodeLeafReason.Transposition;
                    child.TranspositionOf = original;
                    if (original.TranspositionDuplicates == null)
                    {
                        original.TranspositionDuplicates = new List<BFSNode>();
                    }
                    original.TranspositionDuplicates.Add(child);
                    continue;
                }
                // Registered before the terminal check, so a later path into the same terminal
                // state also becomes a transposition.
                visited[key] = child;

                if (mCheckTerminal(childSession, response))
                {
                    child.LeafReason = BFSNode.NodeLeafReason.Terminal;
                    continue;
                }
                frontier.Enqueue(child);
            }
        }

        private GameSession CreateChildSession(GameSession session, DecisionResponse response)
        {
            // A strategy hint may take over producing the child: it gets a fresh copy and the
            // response, and returns the resulting session. Otherwise the response is submitted to
            // the copy directly.
            var sessionOverride = mCardStrategyHints.GetFirstSessionResponseOverrideOrNull(session, response);
            if (sessionOverride != null)
            {
                return sessionOverride(session.CreateCopy(), response);
            }

            var copy = session.CreateCopy();
            copy.SubmitResponse(response, true);
            return copy;
        }

        private List<DecisionResponse> GetCandidateResponses(BFSNode node, DecisionRequest request)
        {
            var session = node.Session;
            var gameState = session.GameState;
            var candidates = new List<DecisionResponse>();
            switch (request)
            {
                case AvailableActionsRequest actionsRequest:
                {
                    // Wish actions are never explored; the remaining list is what the filter
                    // delegates see as the alternatives.
                    var actions = actionsRequest.Actions.Where(a => a.Type != PlayerActionType.Wish).ToList();
                    // The root uses ValidRootAction and deeper nodes use ValidNonRootAction; a
                    // null delegate accepts every action.
                    var isValid = node.Parent == null ? ValidRootAction : ValidNonRootAction;
                    foreach (var action in actions)
                    {
                        if (isValid == null || isValid(gameState, action, actions))
                        {
                            candidates.Add(new AvailableActionsResponse() { ChosenAction = action });
                        }
                    }
                    return candidates;
                }
                case SelectSimpleOptionRequest optionRequest:
                {
                    // Indices of enabled options; a null EnabledOptions means every option is
                    // enabled.
                    var enabled = Enumerable.Range(0, optionRequest.Options.Count).Where(i => optionRequest.EnabledOptions == null || optionRequest.EnabledOptions[i]).ToList();
                    // With Minimum 0 or 1, each enabled option is tried alone. Otherwise a single
                    // candidate takes the first Minimum enabled indices, so Minimum 2 with enabled
                    // [0, 2, 3] gives [0, 2].
                    if (optionRequest.Minimum <= 1)
                    {
                        candidates.AddRange(enabled.Select(i => new SelectSimpleOptionResponse() { ChosenIndices = new List<int>() { i } }));
                    }
                    else
                    {
                        candidates.Add(new SelectSimpleOptionResponse() { ChosenIndices = enabled.Take(optionRequest.Minimum).ToList() });
                    }
                    if (optionRequest.Minimum == 0)
                    {
                        candidates.Add(new SelectSimpleOptionResponse() { ChosenIndices = new List<int>() });
                    }
                    break;
                }
                case ChooseCardsRequest cardsRequest:
                {
                    // The hint's pick uses the top of the engine's state stack and may be null;
                    // the final filter drops nulls.
                    var stateStack = session.TimingEngine.DEBUG_GetStateStack();
                    if (stateStack.Count > 0)
                    {
                        candidates.Add(mCardStrategyHints.GetBestChooseCardsResponseOrNull(gameState, stateStack[stateStack.Count - 1], cardsRequest));
                    }
                    if (cardsRequest.MinToChoose == 0)
                    {
                        candidates.Add(new ChooseCardsResponse() { ChosenCards = new List<int>() });
                    }
                    // Without constraints, each distinct id is tried alone when a single card is
                    // allowed. The first max(1, MinToChoose) distinct ids are also tried together:
                    // MinToChoose 3 over ids [5, 5, 7, 8] gives [5, 7, 8].
                    if (cardsRequest.Constraints == null || cardsRequest.Constraints.Count == 0)
                    {
                        if (cardsRequest.MinToChoose <= 1 && cardsRequest.MaxToChoose >= 1)
                        {
                            candidates.AddRange(cardsRequest.OptionIds.Distinct().Select(id => new ChooseCardsResponse() { ChosenCards = new List<int>() { id } }));
                        }
                        candidates.Add(new ChooseCardsResponse() { ChosenCards = cardsRequest.OptionIds.Distinct().Take(Math.Max(1, cardsRequest.MinToChoose)).ToList() });
                    }
                    else
                    {
                        // With constraints, only the first one is used, to build one greedy
                        // choice. The walk goes through options in order, takes each whose weight
                        // keeps the sum within MaximumSum, and stops once MinimumSum is reached.
                        // Minimum 3, maximum 4 and weights [2, 3, 1] take the first (sum 2), skip
                        // the second (5 > 4) and take the third (sum 3).
                        var constraint = cardsRequest.Constraints[0];
                        var chosen = new List<int>();
                        int sum = 0;
                        for (int i = 0; i < cardsRequest.OptionIds.Count && sum < constraint.MinimumSum; i++)
                        {
                            if (sum + constraint.Weights[i] <= constraint.MaximumSum)
                            {
                                sum += constraint.Weights[i];
                                chosen.Add(cardsRequest.OptionIds[i]);
                            }
                        }
                        candidates.Add(new ChooseCardsResponse() { ChosenCards = chosen });
                    }
                    // Only card-choice candidates are tested, with their ChosenCards and the
                    // request's Reason passed to ValidCards.
                    if (ValidCards != null)
                    {
                        candidates.RemoveAll(c => c is ChooseCardsResponse cardsResponse && !ValidCards(gameState, cardsResponse.ChosenCards, cardsRequest.Reason));
                    }
                    break;
                }
                case NumericDecisionRequest numericRequest:
                {
                    // Both ends of the range are tried, each walking inward past excluded values:
                    // 0 to 5 excluding {0, 1} gives 2 and 5. If every value from an end is
                    // excluded, the walk stops just outside the range, and the final IsSatisfiedBy
                    // check decides that candidate.
                    foreach (int value in new[] { numericRequest.Minimum, numericRequest.Maximum })
                    {
                        int step = value == numericRequest.Minimum ? 1 : -1;
                        int allowed = value;
                        while (numericRequest.Exclusions != null && numericRequest.Exclusions.Contains(allowed)
                               && allowed >= numericRequest.Minimum && allowed <= numericRequest.Maximum)
                        {
                            allowed += step;
                        }
                        candidates.Add(new NumericDecisionResponse() { Value = allowed });
                    }
                    break;
                }
                case SelectSubroutinesRequest subroutinesRequest:
                {
                    // Flattens every card's options into (card id, option index) pairs in card
                    // order; OptionsPerCard is indexed in parallel with Cards.
                    var pairs = subroutinesRequest.Cards
                        .SelectMany((card, i) => subroutinesRequest.OptionsPerCard[i].Select(option => (card, option)))
                        .ToList();
                    if (subroutinesRequest.Minimum <= 1)
                    {
                        foreach (var pair in pairs)
                        {
                            candidates.Add(new SelectSubroutinesResponse() { ChosenCards = new List<int>() { pair.card }, ChosenIndices = new List<int>() { pair.option } });
                        }
                    }
                    // The largest selection takes pairs in order, letting through at most
                    // MaxBreaksFromSet options that are in MaxBreakSet. It caps the total at
                    // Maximum, where 0 means no cap. fromSet counts every set member seen, so with
                    // a limit of 1 the second set member is rejected. ToList runs this counting
                    // filter exactly once.
                    int fromSet = 0;
                    var most = pairs.Where(pair =>
                    {
                        if (subroutinesRequest.MaxBreakSet == null || !subroutinesRequest.MaxBreakSet.Contains(pair.option))
                        {
                            return true;
                        }
                        return fromSet++ < subroutinesRequest.MaxBreaksFromSet;
                    }).Take(subroutinesRequest.Maximum == 0 ? int.MaxValue : subroutinesRequest.Maximum).ToList();
                    if (most.Count > 1)
                    {
                        candidates.Add(new SelectSubroutinesResponse() { ChosenCards = most.Select(p => p.card).ToList(), ChosenIndices = most.Select(p => p.option).ToList() });
                    }
                    if (subroutinesRequest.Minimum == 0)
                    {
                        candidates.Add(new SelectSubroutinesResponse() { ChosenCards = new List<int>(), ChosenIndices = new List<int>() });
                    }
                    break;
                }
                case JackOutOrContinueDecisionRequest jackOutRequest:
                {
                    // Continuing is always a candidate; jacking out is added only when
                    // AllowJackOut is set and the request permits it.
                    candidates.Add(new JackOutOrContinueDecisionResponse() { Choice = JackOutDecision.Continue });
                    if (AllowJackOut && jackOutRequest.CanJackOut)
                    {
                        candidates.Add(new JackOutOrContinueDecisionResponse() { Choice = JackOutDecision.JackOut });
                    }
                    break;
                }
                case SelectServerRequest serverRequest:
                {
                    for (int i = 0; i < serverRequest.OptionIds.Count; i++)
                    {
                        if (serverRequest.EnabledOptions == null || serverRequest.EnabledOptions[i])
                        {
                            candidates.Add(new SelectServerResponse() { Choice = serverRequest.OptionIds[i] });
                        }
                    }
                    break;
                }
                case ChooseNextAccessRequest accessRequest:
                {
                    // A KnownCard choice expands into one candidate per known card id; every other
                    // choice type gives one candidate with KnownCardId -1.
                    foreach (var choiceType in accessRequest.AvailableTypes)
                    {
                        if (choiceType == NextAccessChoiceType.KnownCard)
                        {
                            candidates.AddRange(accessRequest.KnownCardIds.Select(id => new ChooseNextAccessResponse() { ChoiceType = choiceType, KnownCardId = id }));
                        }
                        else
                        {
                            candidates.Add(new ChooseNextAccessResponse() { ChoiceType = choiceType, KnownCardId = -1 });
                        }
                    }
                    break;
                }
                case SelectCreditSourcesRequest creditsRequest:
                    // A hint's credit-source choice is preferred; CapriceCreditSourceHelper builds
                    // one when the hint returns null.
                    candidates.Add(mCardStrategyHints.GetBestSelectCreditSourcesResponse(gameState, creditsRequest, true) ?? CapriceCreditSourceHelper.BuildResponse(creditsRequest));
                    break;
                case OrderCardsRequest orderRequest:
                    // Cards keep the order given, so only one ordering is searched.
                    candidates.Add(new OrderCardsResponse() { OrderedCardIds = orderRequest.CardIds.ToList() });
                    break;
                case GroupCardsRequest groupRequest:
                    candidates.Add(CapriceGroupCardsHelper.BuildResponse(groupRequest));
                    break;
                case ChooseCardTypeRequest _:
                    // Every CardType value except None and Identity is tried.
                    candidates.AddRange(((CardType[])Enum.GetValues(typeof(CardType)))
                        .Where(t => t != CardType.None && t != CardType.Identity)
                        .Select(t => new ChooseCardTypeResponse() { Choice = t }));
                    break;
                case SelectCardNameRequest nameRequest:
                {
                    // Only one name is offered, picked by RandomEntry from the distinct supported
                    // titles that fit the type restriction and are not prohibited. With none left,
                    // no candidate is added.
                    var names = mCardDatabase.GetSupportedCards()
                        .Where(ci => nameRequest.CardTypeRestriction == CardType.None || nameRequest.CardTypeRestriction == ci.Type)
                        .Where(ci => nameRequest.ProhibitedCardNames == null || !nameRequest.ProhibitedCardNames.Contains(ci.Title))
                        .Select(ci => ci.Title)
                        .Distinct()
                        .ToList();
                    if (names.Count > 0)
                    {
                        candidates.Add(new SelectCardNameResponse() { Name = names.RandomEntry() });
                    }
                    break;
                }
            }

            // The last filter for every request type: it drops null candidates and those the
            // request rejects, and keeps only the first of candidates with the same ToString text.
            var seen = new HashSet<string>();
            return candidates
                .Where(c => c != null && request.IsSatisfiedBy(c, session) && seen.Add(c.ToString()))
                .ToList();
        }

        /// <summary>
        /// Computes node values bottom-up, memoised in evaluated. inProgress holds the nodes on the
        /// current recursion path, and a node met again while still in it is scored directly by the
        /// value function instead of recursing.
        /// </summary>
        private double Evaluate(BFSNode node, HashSet<BFSNode> evaluated, HashSet<BFSNode> inProgress)
        {
            if (evaluated.Contains(node))
            {
                return node.Value;
            }
            if (inProgress.Contains(node))
            {
                return mCalculateValue(node.Session, node.Response, node.Succeeded);
            }

            inProgress.Add(node);
            if (node.Children.Count == 0)
            {
                // A transposition leaf takes the value and success flag of the first node with its
                // key, unless that node is on the current recursion path; then it is scored like
                // any other leaf.
                var original = node.TranspositionOf;
                if (node.LeafReason == BFSNode.NodeLeafReason.Transposition && original != null && !inProgress.Contains(original))
                {
                    node.Value = Evaluate(original, evaluated, inProgress);
                    node.Succeeded = node.Succeeded || original.Succeeded;
                }
                else
                {
                    node.Value = mCalculateValue(node.Session, node.Response, node.Succeeded);
                }
            }
            else
            {
                // All children are evaluated first, so GetBestChild compares finished values.
                foreach (var child in node.Children)
                {
                    Evaluate(child, evaluated, inProgress);
                }
                var best = GetBestChild(node);
                node.Value = best.Value;
                // A node counts as succeeded if it or its chosen child did; success in other
                // children is not carried up.
                node.Succeeded = node.Succeeded || best.Succeeded;
            }
            inProgress.Remove(node);
            evaluated.Add(node);
            return node.Value;
        }

        private BFSNode GetBestChild(BFSNode node)
        {
            // All children come from the same request and share its DecidingPlayer. The searching
            // player and Both maximise, and any other decider minimises. Comparisons are strict,
            // so ties keep the earliest child.
            var decider = node.Children[0].DecidingPlayer;
            bool maximising = decider == mSearchingPlayer || decider == PlayerSide.Both;
            var best = node.Children[0];
            foreach (var child in node.Children)
            {
                if (maximising ? child.Value > best.Value : child.Value < best.Value)
                {
                    best = child;
                }
            }
            return best;
        }

        /// <summary>
        /// The start sum comes from the start state's current-turn history, and within one turn the
        /// result is a plain difference. After a turn change, it is the end state's LastTurnHistory
        /// total minus the start sum plus the current turn's total: start 1, last turn 3 and
        /// current 2 give 4.
        /// </summary>
        private static int CountSince<T>(CGameState startState, CGameState endState, Func<T, int> measure) where T : HistoricalRecord
        {
            int before = startState.TurnHistory.OfType<T>().Sum(measure);
            if (endState.TurnNumber == startState.TurnNumber)
            {
                return endState.TurnHistory.OfType<T>().Sum(measure) - before;
            }
            return endState.LastTurnHistory.OfType<T>().Sum(measure) - before + endState.TurnHistory.OfType<T>().Sum(measure);
        }

        private void Log(GameSession session, BFSNode root, RunPath result, int expanded)
        {
            // Logging needs both a mode other than None and the session's LogAiThinking flag.
            if (mLogMode == LogMode.None || !session.LogAiThinking)
            {
                return;
            }

            // Each step is described against its parent's session, which still holds the request
            // that step answered.
            string path = string.Join(" > ", result.BFSNodes.Select(n => GetResponseAsString(n.Response, n.Parent.Session, n.DecidingPlayer)));
            // The reported value is that of the path's last node, formatted to four decimals, or
            // "none" for an empty path.
            string value = result.BFSNodes.Count > 0 ? result.BFSNodes[result.BFSNodes.Count - 1].Value.ToString("F4") : "none";
            Utilities.Log($"BFS for {mSearchingPlayer}: expanded {expanded} of {mNextNodeId} nodes, best value {value}: {path}");

            if (mLogMode == LogMode.Verbose)
            {
                // Verbose mode prints the whole tree depth first, indented two spaces per depth
                // level. Children are pushed in reverse so they print in their original order.
                var stack = new Stack<BFSNode>();
                stack.Push(root);
                while (stack.Count > 0)
                {
                    var node = stack.Pop();
                    Utilities.Log(new string(' ', node.Depth * 2) + node);
                    for (int i = node.Children.Count - 1; i >= 0; i--)
                    {
                        stack.Push(node.Children[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Two sessions share a key when their board hash, pending request (type name, text and
        /// deciding player) and turn history length all match. Equal keys are treated as the same
        /// state, so this key decides which children become transpositions.
        /// </summary>
        private static ulong GetTranspositionKey(GameSession session)
        {
            var request = session.GetCurrentRequest();
            ulong hash = GetBoardStateHash(session.GameState);
            hash = Mix(hash, (ulong)(request?.GetType().Name.GetHashCode() ?? 0));
            hash = Mix(hash, (ulong)(request?.ToString().GetHashCode() ?? 0));
            hash = Mix(hash, (ulong)(request?.DecidingPlayer ?? PlayerSide.None));
            hash = Mix(hash, (ulong)session.GameState.TurnHistory.Count);
            return hash;
        }

        /// <summary>
        /// Order-sensitive combine: it XORs in the value, a fixed constant and shifted copies of
        /// the running hash, then multiplies by a fixed constant, with ulong arithmetic wrapping on
        /// overflow.
        /// </summary>
        private static ulong Mix(ulong hash, ulong value)
        {
            hash ^= value + 0x9e3779b97f4a7c15ul + (hash << 6) + (hash >> 2);
            return hash * 1099511628211ul;
        }

        public static ulong GetBoardStateHash(CGameState gameState)
        {
            // Fixed starting value. Fields are mixed in a fixed order, and a missing server or
            // host contributes -1, which is all bits set after the ulong cast.
            ulong hash = 14695981039346656037ul;
            hash = Mix(hash, (ulong)gameState.TurnNumber);
            hash = Mix(hash, (ulong)gameState.TurnState);
            hash = Mix(hash, (ulong)gameState.RunState);
            hash = Mix(hash, (ulong)(gameState.CurrentServer?.InstanceID ?? -1));
            hash = Mix(hash, (ulong)gameState.IceRemainingInRun);
            hash = Mix(hash, (ulong)gameState.CorpCredits);
            hash = Mix(hash, (ulong)gameState.RunnerCredits);
            hash = Mix(hash, (ulong)gameState.GetRemainingClicks(PlayerSide.Corporation));
            hash = Mix(hash, (ulong)gameState.GetRemainingClicks(PlayerSide.Runner));
            hash = Mix(hash, (ulong)gameState.Tags);
            hash = Mix(hash, (ulong)gameState.BadPublicity);
            hash = Mix(hash, (ulong)gameState.CoreDamage);

            // The per-card fields cover zone, state, server, host and each listed counter; the
            // order of AllCardInstances also becomes part of the hash.
            foreach (var card in gameState.AllCardInstances)
            {
                hash = Mix(hash, (ulong)card.InstanceID);
                hash = Mix(hash, (ulong)card.Zone);
                hash = Mix(hash, (ulong)card.CardState);
                hash = Mix(hash, (ulong)(card.Server?.InstanceID ?? -1));
                hash = Mix(hash, (ulong)(card.HostParent?.InstanceID ?? -1));
                hash = Mix(hash, (ulong)card.AdvancementTokens);
                hash = Mix(hash, (ulong)card.AgendaCounters);
                hash = Mix(hash, (ulong)card.PowerCounters);
                hash = Mix(hash, (ulong)card.VirusCounters);
                hash = Mix(hash, (ulong)card.Credits);
                hash = Mix(hash, (ulong)card.BadPublicity);
            }

            // The order within servers, decks and discards matters too
            foreach (var server in gameState.Servers)
            {
                hash = Mix(hash, (ulong)server.InstanceID);
                foreach (var ice in server.Ice)
                {
                    hash = Mix(hash, (ulong)ice.InstanceID);
                }
            }
            foreach (var pile in new[] { gameState.RnD.Deck, gameState.Archives.Discard, gameState.Stack, gameState.Heap })
            {
                // A separator before each pile keeps the piles apart. Without it, a card moving
                // from the end of one pile to the start of the next would leave this part of the
                // mixed sequence unchanged.
                hash = Mix(hash, ulong.MaxValue);
                foreach (var card in pile)
                {
                    hash = Mix(hash, (ulong)card.InstanceID);
                }
            }
            return hash;
        }

        /// <summary>
        /// Readable text for a response, prefixed by the deciding side: Corporation prints as
        /// "Corp", other sides by enum name. Card and server ids are resolved in the given session,
        /// falling back to the raw id, "?" or "new remote" when nothing matches.
        /// </summary>
        public static string GetResponseAsString(DecisionResponse response, GameSession session, PlayerSide decidingPlayer)
        {
            var gameState = session.GameState;
            string side = decidingPlayer == PlayerSide.Corporation ? "Corp" : decidingPlayer.ToString();
            string text;
            switch (response)
            {
                case null:
                    text = "nothing";
                    break;
                case AvailableActionsResponse actionResponse:
                    text = actionResponse.ChosenAction.GetAvailableActionString(gameState);
                    break;
                case ChooseCardsResponse cardsResponse:
                    text = "Choose " + (cardsResponse.ChosenCards.Count == 0 ? "no cards" : string.Join(", ", cardsResponse.ChosenCards.Select(id => gameState.GetInstanceFromId(id)?.Info.Title ?? id.ToString())));
                    break;
                // Option indices become option text only while the session's current request is a
                // SelectSimpleOptionRequest; otherwise the response falls through to the default
                // ToString.
                case SelectSimpleOptionResponse optionResponse when session.GetCurrentRequest() is SelectSimpleOptionRequest optionRequest:
                    text = "Choose " + string.Join(", ", optionResponse.ChosenIndices.Select(i => i >= 0 && i < optionRequest.Options.Count ? optionRequest.Options[i] : i.ToString()));
                    break;
                case SelectSubroutinesResponse subroutinesResponse:
                    text = "Choose subroutines " + string.Join(", ", subroutinesResponse.ChosenIndices.Select((index, i) => index + " on " + (gameState.GetInstanceFromId(subroutinesResponse.ChosenCards[i])?.Info.Title ?? "?")));
                    break;
                case SelectServerResponse serverResponse:
                    text = "Choose " + (gameState.GetServerByID(serverResponse.Choice)?.ToString() ?? "new remote");
                    break;
                case JackOutOrContinueDecisionResponse jackOutResponse:
                    text = jackOutResponse.Choice.ToString();
                    break;
                default:
                    text = response.ToString();
                    break;
            }
            return $"{side}: {text}";
        }
    }
}
