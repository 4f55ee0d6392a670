/*
 * Helps the AI rule out wasteful or futile moves and choose among options. It checks whether a
 * cached run path for a server still clears the value threshold, whether installed cards have
 * become obsolete, whether install or paid-ability actions make sense, and whether passing or a
 * chosen action ends the game in a loss. It also picks a subroutine to resolve and searches for a
 * first action that reaches credit, card and click targets. Several methods submit responses to a
 * session made by CreateCopy rather than to the live session. IsCachedRunPossibleForServer writes
 * the shared RunnerPathCache and ExpiredRunnerPathCaches, and it sets RunPlanning for a while
 * before restoring it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Cards;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine.Profiling;
using Ability = Netrunner.Engine.Ability;
using CardInstance = Netrunner.Engine.CardInstance;
using CGameState = Netrunner.Engine.CGameState;
using ExecutionContext = Netrunner.Engine.ExecutionContext;
using GameSession = Netrunner.Engine.GameSession;
using LoseAllAbilitiesState = Netrunner.Engine.LoseAllAbilitiesState;
using RulesStateMachine = Netrunner.Engine.RulesStateMachine;
using RunStartRecord = Netrunner.Engine.RunStartRecord;
using Server = Netrunner.Engine.Server;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Reports whether the stored run path for this server is worth taking. An expired path is
        /// rebuilt first, but only when a Run action on this server is currently offered.
        /// </summary>
        public bool IsCachedRunPossibleForServer(CGameState gameState, Server server)
        {
            // Servers not marked expired use whatever is already in RunnerPathCache, with no new
            // calculation.
            if (ExpiredRunnerPathCaches.Contains(server.InstanceID))
            {
                var currentRequest = gameState.HACK_GetGameSession().GetCurrentRequest();
                // If the path has expired but no Run on this server is offered now, the old entry
                // (or no entry) is left as it is and judged below.
                if (currentRequest is AvailableActionsRequest aar
                    && aar.Actions.Any(a => a.Type == PlayerActionType.Run && a.ServerId == server.InstanceID))
                {
                    // The copy has the Run action submitted to it, so the run calculation starts
                    // from the point where this run has begun.
                    var frozenGameSession = gameState.HACK_GetGameSession().CreateCopy();
                    frozenGameSession.SubmitResponse(new AvailableActionsResponse
                    {
                        ChosenAction = aar.Actions.First(a => a.Type == PlayerActionType.Run
                                                              && a.ServerId == server.InstanceID)
                    }, true);

                    if (gameState.HACK_GetGameSession().LogAiThinking)
                    {
                        Utilities.Log($"AI strategy cached run possibility check requested for {server} but expired; recalculating...");
                    }

                    // The old path and every expired mark for this server are cleared before the
                    // new path is stored. RemoveAll also removes duplicate marks.
                    RunnerPathCache.Remove(server.InstanceID);
                    ExpiredRunnerPathCaches.RemoveAll(i => i == server.InstanceID);

                    // RunPlanning is state on this object, and this object is passed to
                    // CalculateRun. It is set for this server, with no tax run, and the previous
                    // three values are put back once the calculation returns.
                    var oldPotential = RunPlanning.Potential;
                    var oldServer = RunPlanning.Server;
                    var oldIsRunToTax = RunPlanning.IsRunToTax;
                    RunPlanning.Potential = GetCachedServerPotentialOrFallback(server, RunnerStrategyParameters.ServerPotentialFallback);
                    RunPlanning.Server = server;
                    RunPlanning.IsRunToTax = false;

                    RunnerPathCache[server.InstanceID] = RunnerStrategy.CalculateRun(
                        frozenGameSession,
                        mCardDatabase,
                        this,
                        mRunnerAiKnowledgeStream,
                        ProgressFunc,
                        new RunnerStrategy.RunCalculatorFlags(),
                        PlayerActionType.None,
                        msg =>
                        {
                            if (gameState.HACK_GetGameSession().LogAiThinking)
                            {
                                Utilities.Log("  " + msg);
                            }
                        });
                    RunPlanning.Potential = oldPotential;
                    RunPlanning.Server = oldServer;
                    RunPlanning.IsRunToTax = oldIsRunToTax;
                }
            }

            // The value of the last BFS node is used. A missing entry or an empty node list counts
            // as 0, so with no path the result is false whenever the threshold is above 0.
            var bfsPotential = RunnerPathCache.ContainsKey(server.InstanceID) && RunnerPathCache[server.InstanceID].BFSNodes.Count > 0
                ? RunnerPathCache[server.InstanceID].BFSNodes[^1].Value
                : 0;
            // A value exactly equal to RUN_PATH_VALUE_THRESHOLD counts as possible.
            if (bfsPotential < RunnerStrategy.RUN_PATH_VALUE_THRESHOLD) return false;
            return true;
        }

        /// <summary>
        /// True when any RunStartRecord in this turn's history has this server as its initial
        /// target. The code does not check how the run ended.
        /// </summary>
        public static bool HasServerBeenSuccessfullyRunThisTurn(CGameState gameState, Server server)
        {
            return gameState.TurnHistory.Any<RunStartRecord>(rsr => rsr.InitialTarget == server);
        }

        /// <summary>
        /// Checks run in order: the ObsoleteInstalled hint, then a Trojan on a disabling host, then
        /// the Rig and Corp install rules. Any zone other than Rig or CorpInstalled throws, so
        /// callers must pass only installed cards.
        /// </summary>
        public bool IsInstalledCardObsolete(CGameState gameState, CardInstance card)
        {
            if (IsCardUsefulFor(gameState, card, For.ObsoleteInstalled))
                return true;

            // A Trojan is obsolete when its host is known to the Runner and carries a
            // LoseAllAbilitiesState effect.
            if (card.GetFinalSubtypes().Contains(Subtype.Trojan) && card.HostParent != null && IsKnownDisablerOfHostChildren(card.HostParent))
            {
                return true;
            }

            if (card.Zone == CardInstanceZoneType.Rig)
                return false;

            if (card.Zone == CardInstanceZoneType.CorpInstalled)
            {
                if (card.Info.Type == CardType.Agenda)
                {
                    return false; // Agendas can always score
                }

                // An Ambush asset is useless once the Runner knows it or its advancement tokens
                // have reached the limit.
                if (card.GetFinalSubtypes().Contains(Subtype.Ambush) && card.Info.Type == CardType.Asset)
                {
                    var advLimit = GetAdvancementLimit(gameState, card);
                    if (IsCardKnownToRunner(card) || card.AdvancementTokens >= advLimit)
                    {
                        return true;
                    }
                }

                // Worked example: installed on turn 3 and now turn 7 gives 4. With
                // InstalledAssetAntiAging at 2, antiAge is 2, so the card becomes a candidate when
                // HQ holds at least one agenda and fewer than 2 non-agenda cards.
                var numTurnsCardHasBeenInstalled = gameState.TurnNumber - GetTurnCorpCardWasInstalled(gameState, card);
                // Cards installed this turn (age 0 or less) are never aged out.
                if (numTurnsCardHasBeenInstalled > 0)
                {
                    var numAgendasInHand = GetCountAgendasInHand(gameState, null);
                    var antiAge = numTurnsCardHasBeenInstalled - this.CorpStrategyParameters.InstalledAssetAntiAging;
                    if (numAgendasInHand > 0 && gameState.HQ.Hand.Count - numAgendasInHand < antiAge
                        && !card.GetFinalSubtypes().Contains(Subtype.Hostile) && card.Info.Type == CardType.Asset)
                    {
                        // A non-Hostile asset that has aged out counts as obsolete when it
                        // occupies the best-protected remote, the one with the highest ICE and
                        // root protection.
                        if (GetRemoteServerWithHighestIceAndRootProtection(gameState) == gameState.GetServerByCardInstance(card))
                        {
                            return true;
                        }

                        // An aged-out asset holding no credits is also obsolete.
                        if (card.Credits < 1)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Cards in hand, deck, discard or any other zone reach this line and throw.
                throw new Exception($"{card.Info.Title} is not in a state supported by IsObsolete yet");
            }

            return false;
        }

        /// <summary>
        /// Null cards and non-ICE cards give false. For ICE, the CanGainStrength hint decides, with
        /// false as the default when no hint applies.
        /// </summary>
        private bool IsIceThatCanGainStrength(CGameState gameState, CardInstance iceCard)
        {
            if (iceCard == null) return false;
            if (iceCard.Info.Type != CardType.ICE) return false;
            var data = new CardSpecificHintData(gameState, iceCard);
            return GetSingleBoolValue(data, For.CanGainStrength, false);
        }

        private bool IsKnownDisablerOfHostChildren(CardInstance hostParent)
        {
            return IsCardKnownToRunner(hostParent) && hostParent.StateEffects.Any(s => s is LoseAllAbilitiesState);
        }

        /// <summary>
        /// True if any root card of the server is obsolete. A null server gives false. A root card
        /// outside Rig or CorpInstalled makes IsInstalledCardObsolete throw.
        /// </summary>
        private bool IsObsoleteBluffInstalledInServer(CGameState gameState, Server server)
        {
            if (server == null) return false;
            foreach (var card in server.Root)
            {
                if (IsInstalledCardObsolete(gameState, card))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An Ambush the Runner already knows, or an obsolete Corp-installed card, is never a
        /// high-value target. Otherwise only agendas, Ambush cards and Hostile cards qualify.
        /// </summary>
        public bool IsHighValueTarget(CGameState gameState, CardInstance card)
        {
            if (card.GetFinalSubtypes().Contains(Subtype.Ambush) && IsCardKnownToRunner(card))
            {
                return false;
            }

            if (card.Zone == CardInstanceZoneType.CorpInstalled && IsInstalledCardObsolete(gameState, card))
            {
                return false;
            }

            return card.Info.Type == CardType.Agenda || card.GetFinalSubtypes().Contains(Subtype.Ambush) ||
                   card.GetFinalSubtypes().Contains(Subtype.Hostile);
        }

        public bool IsCardWhichRequiresStealthCredits(CGameState gameState, CardInstance cardInstance)
        {
            return IsCardUsefulFor(gameState, cardInstance, For.RequiresStealthCredits);
        }
        
        /// <summary>
        /// Only installed Runner cards are searched, whatever the subtype asked for.
        /// </summary>
        public static bool IsCardInstalledWithSubType(CGameState gameState, Subtype subtype)
        {
            foreach (var card in gameState.GetInstalledRunnerCards())
            {
                if (card.GetFinalSubtypes().Contains(subtype))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Cards with a final memory cost below 1 never exceed memory. Otherwise the cost is
        /// compared with the memory available for this card.
        /// </summary>
        public bool WillMemoryBeExceededByInstall(CGameState gameState, CardInstance card)
        {
            var mem = card.GetFinalMemoryCost();
            if (mem < 1) return false;
            return mem > GetAvailableMemory(gameState, card);
        }

        /// <summary>
        /// Returns false when installing would waste the card. Corporation cards get only the
        /// uniqueness check and the exclusion check. A null availableActionModel skips every
        /// action-specific check.
        /// </summary>
        public bool IsBasicWastefulInstallCheckPassed(CGameState gameState, CardInstance cardToInstall, List<AvailableActionModel> installActions, AvailableActionModel availableActionModel)
        {
            if (IsUniqueCopyAlreadyInstalled(gameState, cardToInstall))
            {
                return false;
            }

            if (cardToInstall.Info.Side == PlayerSide.Corporation)
            {
                return availableActionModel is null || !IsActionExcluded(gameState, installActions, availableActionModel, GetAllPurposes());
            }

            // A Resource is refused while tags are above the maximum, unless it has some value for
            // removing tags.
            if (cardToInstall.Info.Type == CardType.Resource && GetTagsOverMax(gameState) > 0 && GetCardValueForTagRemoval(gameState, cardToInstall) < 1)
            {
                return false;
            }

            if (WillMemoryBeExceededByInstall(gameState, cardToInstall))
            {
                return false;
            }

            var cardSubtypes = cardToInstall.GetFinalSubtypes();
            // At most one Console and one of each breaker subtype (Fracter, Decoder, Killer) is
            // wanted in the rig.
            if (cardSubtypes.Contains(Subtype.Console) && IsCardInstalledWithSubType(gameState, Subtype.Console))
            {
                return false;
            }
            
            if (cardSubtypes.Contains(Subtype.Fracter) && IsCardInstalledWithSubType(gameState, Subtype.Fracter))
            {
                return false;
            }
            
            if (cardSubtypes.Contains(Subtype.Decoder) && IsCardInstalledWithSubType(gameState, Subtype.Decoder))
            {
                return false;
            }

            if (cardSubtypes.Contains(Subtype.Killer) && IsCardInstalledWithSubType(gameState, Subtype.Killer))
            {
                return false;
            }
            
            // An AI breaker is refused when the essential-breaker lookup, given the installed
            // Runner cards, returns no subtypes.
            if (cardSubtypes.Contains(Subtype.AI) && GetEssentialBreakerSubtypesNotInGripOrExclusions(gameState, gameState.GetInstalledRunnerCards(), null).Count == 0)
            {
                return false;
            }

            if (availableActionModel != null)
            {
                // Only InstallRunner actions are valid here. Other action types throw instead of
                // passing quietly.
                if (availableActionModel.Type != PlayerActionType.InstallRunner)
                {
                    throw new Exception($"Non-install action was sent to {(nameof(IsBasicWastefulInstallCheckPassed))}?");
                }

                if (cardSubtypes.Contains(Subtype.Trojan))
                {
                    // Card2Id is looked up as the card to host on. A second Trojan is refused on a
                    // host that already has one among its children.
                    if (gameState.GetInstanceFromId(availableActionModel.Card2Id).HostChildren.Any(c => c.GetFinalSubtypes().Contains(Subtype.Trojan)))
                    {
                        return false;
                    }
                }

                if (IsActionExcluded(gameState, installActions, availableActionModel, GetAllPurposes()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only Activate actions whose ability has an X-credit cost can fail. Every other action, a
        /// missing card and a missing ability all pass.
        /// </summary>
        public bool IsBasicWastefulActivateCheckPassed(CGameState gameState, AvailableActionModel availableActionModel)
        {
            if (availableActionModel.Type != PlayerActionType.Activate)
            {
                return true;
            }

            var card = gameState.GetInstanceFromId(availableActionModel.Card1Id);
            var ability = card?.GetFinalPaidAbilities().FirstOrDefault(a => a.AbilityId == availableActionModel.AbilityId);
            if (ability is null || ability.ActivationCost.XCredits is null)
            {
                return true;
            }

            // Check X credit costs
            if (gameState.GetTotalCreditsForExpenditure(card.Info.Side, SpendingType.Use, card, ability) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Positive means over the limit. For example, a current overdraw of 9 against a maximum of
        /// 7 gives 2. Zero or negative means not overfull.
        /// </summary>
        public int GetAmountHandIsOverfull(CGameState gameState, PlayerSide playerSide)
        {
            return GetCurrentOverDraw(gameState, playerSide) - GetMaxOverDraw(gameState, playerSide);
        }
        
        public bool IsHandOverfull(CGameState gameState, PlayerSide playerSide)
        {
            return GetAmountHandIsOverfull(gameState, playerSide) > 0;
        }
        
        /// <summary>
        /// An action costing 0 clicks counts as clickless. Costs come from GetActionCosts with
        /// false as its third argument.
        /// </summary>
        public static bool IsClicklessAction(CGameState gameState, AvailableActionModel action)
        {
            return GetActionCosts(gameState, action, false).Clicks < 1;
        }
        
        /// <summary>
        /// Simulates, on a copied session, up to two steps of passing priority or taking a trigger
        /// after an optional first response. It returns true only if the game ends within those
        /// steps with a winner other than playerSide.
        /// </summary>
        public static bool IsInactionGoingToLoseTheGame(CGameState gameState, PlayerSide playerSide, DecisionResponse initialResponse = null)
        {
            var frozenGameSession = gameState.HACK_GetGameSession().CreateCopy();
            if (initialResponse != null)
            {
                frozenGameSession.SubmitResponse(initialResponse, true);
            }

            var counter = 0;
            var request = frozenGameSession.GetCurrentRequest();
            // The loop stops after two steps, when the request is no longer an
            // AvailableActionsRequest, or when neither PassPriority nor SelectTrigger is offered.
            // Each of these ends with false.
            while (counter < 2
                   // Check that we are not finished
                   && request is AvailableActionsRequest {Actions: var actions}
                   // Check that our action would pass priority
                   && (actions.Any(a => a.Type == PlayerActionType.PassPriority)
                       || actions.Any(a => a.Type == PlayerActionType.SelectTrigger)))
            {
                // Pending triggers are selected before priority is passed.
                if (actions.Any(a => a.Type == PlayerActionType.SelectTrigger))
                {
                    frozenGameSession.SubmitResponse(new AvailableActionsResponse {ChosenAction = actions.First(a => a.Type == PlayerActionType.SelectTrigger)}, true);
                }
                else
                {
                    frozenGameSession.SubmitResponse(new AvailableActionsResponse {ChosenAction = actions.First(a => a.Type == PlayerActionType.PassPriority)}, true);
                }

                request = frozenGameSession.GetCurrentRequest();
                // A null request is treated as the end of the match, so the winner is read at this
                // point.
                if (request is null)
                {
                    return frozenGameSession.TimingEngine.GetMatchWinner() != playerSide;
                }

                counter++;
            }

            return false;
        }
        
        /// <summary>
        /// Submits the first offered action of the given type and then runs the inaction check. The
        /// LINQ First call throws if no action of that type is offered, and a request that is not
        /// an AvailableActionsRequest throws as well.
        /// </summary>
        public static bool IsActionGoingToLoseTheGame(CGameState gameState, PlayerSide playerSide, PlayerActionType actionType)
        {
            if (gameState.HACK_GetGameSession().GetCurrentRequest() is AvailableActionsRequest aar)
            {
                return IsInactionGoingToLoseTheGame(gameState, playerSide, new AvailableActionsResponse()
                {
                    ChosenAction = aar.Actions.First(aam => aam.Type == actionType)
                });
            }
            throw new Exception($"{nameof(IsActionGoingToLoseTheGame)} requires current request be AvailableActionsRequest, it is {gameState.HACK_GetGameSession().GetCurrentRequest()}");
        }

        /// <summary>
        /// Picks one subroutine from a SelectSubroutinesRequest. It first tries ResolveSubs hints
        /// from the running ability's data, and falls back to a text-based choice over the cards'
        /// subroutines.
        /// </summary>
        public SelectSubroutinesResponse GetBestSubroutineToResolve(
            CGameState gameState,
            RulesStateMachine rulesStateMachine,
            SelectSubroutinesRequest subs)
        {
            // A null request or an empty card list throws, because a choice is always expected.
            if (subs == null || subs.Cards.Count == 0)
            {
                throw new Exception("GetBestSubroutineToResolve called with empty request.");
            }

            if (rulesStateMachine is ExecutionContext executionContext)
            {
                var abilityActivation = executionContext.AbilityActivation;
                if (abilityActivation != null)
                {
                    var data = abilityActivation.Data;
                    if (data != null)
                    {
                        // Each card id is paired with every allowed subroutine index in
                        // OptionsPerCard at the same position, giving one flat list of (card,
                        // index) options.
                        var options = subs.Cards
                            .SelectMany((cardId, cardIdx) => subs.OptionsPerCard[cardIdx]
                                .Select(subIdx => (gameState.GetInstanceFromId(cardId), subIdx))).ToList();
                        var hintData = new ResolveSubroutinesHintData(gameState, data, options);
                        var hintResults = GetHintResults(hintData, For.ResolveSubs);
                        if (hintResults.Count > 0)
                        {
                            // The hint with the highest PrimaryScore wins. Ties are broken by
                            // SecondaryScore, then TertiaryScore.
                            var hintResult = hintResults.OrderByDescending(r => r.PrimaryScore)
                                .ThenByDescending(r => r.SecondaryScore)
                                .ThenByDescending(r => r.TertiaryScore).First();
                            // A hint with no card or a negative index is ignored, and control
                            // falls through to the text-based choice.
                            if (hintResult.CardInstance != null && hintResult.SimpleIndex >= 0)
                            {
                                return new SelectSubroutinesResponse
                                {
                                    ChosenCards = new List<int> { hintResult.CardInstance.InstanceID },
                                    ChosenIndices = new List<int> { hintResult.SimpleIndex }
                                };
                            }
                        }
                    }
                }
            }
            
            // The fallback lists every subroutine text of each card with its index on that card,
            // not only the indices in OptionsPerCard. A card id that resolves to null adds no
            // entries.
            var breakOptions = subs.Cards
                .SelectMany(cardId => (gameState.GetInstanceFromId(cardId)?.GetFinalSubroutineTextList()
                                      ?? new List<string>()).Select((text, index) => (cardId, index, text))).ToList();
            // The selector returns a position in the flat list of texts, or a negative value when
            // it makes no choice.
            var bestIdx = StrategySubroutineSelector.ChooseBestSubroutineIndex(gameState, breakOptions.Select(o => o.text).ToList());
            var chosenCard = subs.Cards[0];
            // With no choice, the first card and its first allowed index are used. If that card
            // has no options, the index stays negative.
            if (bestIdx < 0)
            {
                if (subs.OptionsPerCard.Count > 0 && subs.OptionsPerCard[0].Count > 0)
                {
                    bestIdx = subs.OptionsPerCard[0][0];
                }
            }
            else
            {
                // Worked example: card A has 2 subroutines and card B has 3. Flat position 3 maps
                // to card B, index 1.
                chosenCard = breakOptions[bestIdx].cardId;
                bestIdx = breakOptions[bestIdx].index;
            }
            
            return new SelectSubroutinesResponse
            {
                ChosenCards = new List<int> { chosenCard },
                ChosenIndices = new List<int> { bestIdx }
            };
        }

        /// <summary>
        /// Run a search for the specified targets without making a run, and return the first action of a successful path, or null.
        /// </summary>
        public AvailableActionsResponse GetBestDecisionToMeetTargetWithoutRunOrNull(PlayerSide playerSide, CGameState gameState, Action<int, float> progressFunc, int targetCreditsInPool, int targetCardsInHand, int targetClicks, Action<string> logFunc = null)
        {
            // Only action decisions are supported. Any other current request throws.
            if (gameState.HACK_GetGameSession().GetCurrentRequest() is not AvailableActionsRequest)
            {
                throw new NotImplementedException($"{ nameof(GetBestDecisionToMeetTargetWithoutRunOrNull) } is not designed to be called for non-action decisions");
            }
            
            var creditPool = gameState.GetBaseCreditPoolForPlayer(playerSide);
            // The Corporation counts HQ cards, while the Runner uses GripCountForRevealOrTrash.
            // The starting values are used only in the log.
            var cardsInHand = playerSide == PlayerSide.Corporation ? gameState.HQ.Hand.Count : gameState.GripCountForRevealOrTrash;
            var clicksRemaining = gameState.GetRemainingClicks(playerSide);
            logFunc?.Invoke($"Running a search to try to get at least {targetCardsInHand} cards in hand (from {cardsInHand}), {targetCreditsInPool} credits in pool (from {creditPool}) and {targetClicks} clicks remaining (from {clicksRemaining}), without making a run or cheating");

            // Only cards in hand plus discard (Corporation) or grip plus heap (Runner) may be
            // played or installed during the search.
            var cardInstancesPermittedToPlayOrInstall =
                (playerSide == PlayerSide.Corporation
                    ? gameState.HQ.Hand.Concat(gameState.Archives.Discard)
                    : gameState.GetGripForPlayOrInstall().Concat(gameState.Heap))
                .Select(c => c.InstanceID).ToHashSet();

            var isTargetReached = TerminateWhenTargetsReached(playerSide, targetCreditsInPool, targetCardsInHand, targetClicks);
            var evaluateBoardState = GetPersonalBoardStateEvalFunction(playerSide);
            var isPermittedAction = OnlyPermitCardInstances(playerSide, cardInstancesPermittedToPlayOrInstall);
            // The same target test is passed twice to the search, and the same card filter is used
            // for both root and non-root actions.
            var bfs = new BreadthFirstSearch(playerSide, mCardDatabase, this, 100, 50, isTargetReached, isTargetReached,
                evaluateBoardState, BreadthFirstSearch.LogMode.Concise)
            {
                ProgressFunc = progressFunc,
                ValidRootAction = (state, response, allActions) => isPermittedAction(state, response, allActions),
                ValidNonRootAction = (state, response, allActions) => isPermittedAction(state, response, allActions),
            };
            var results = bfs.GetBestActions(gameState.HACK_GetGameSession());
            // No nodes, or a first node that did not succeed, means the targets cannot be met this
            // turn, so null is returned.
            if (results.BFSNodes.Count == 0 || !results.BFSNodes[0].Succeeded)
            {
                logFunc?.Invoke("Target could not be reached this turn");
                return null;
            }
            
            // The first node holds the root decision, which is returned as the first step toward
            // the targets.
            if (results.BFSNodes[0].Response is AvailableActionsResponse initialResponse)
            {
                logFunc?.Invoke("Target should be possible, start with " + initialResponse.ChosenAction.GetAvailableActionString(gameState));
                return initialResponse;
            }

            // A successful first node whose response is not an action response throws rather than
            // being returned.
            throw new NotImplementedException($"{nameof(GetBestDecisionToMeetTargetWithoutRunOrNull)} should return an action response or null, but is returning {results.BFSNodes[0].Response}");
        }
    }
}
