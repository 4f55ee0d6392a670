using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        public static CardInstance GetBestCardToConceal(List<CardInstance> cardInstances)
        {
            // The last-ranked card to reveal is the one kept concealed. An empty list gives null.
            return GetRankedRevealPriorities(cardInstances)
                .LastOrDefault();
        }

        public static List<AvailableActionModel> GetActionsWithoutDuplicateCardName(
            CGameState gameState,
            List<AvailableActionModel> actions
        )
        {
            // Retrieve a mapping of actionModel name -> InstanceID from the game state
            Dictionary<int, string> instanceIdToName = new Dictionary<int, string>();
            // Card1Id -1 marks actions with no card. Those actions are always kept by the final
            // filter.
            foreach (AvailableActionModel aam in actions.Where(aam => aam.Card1Id != -1))
            {
                if (!instanceIdToName.ContainsKey(aam.Card1Id))
                {
                    instanceIdToName[aam.Card1Id] = gameState.GetInstanceFromId(aam.Card1Id).Info.Title;
                }
            }

            // Check out of instanceIdToName which of those are the first InstanceID of that name it encounters, as map 'uniqueCardIds' of cardName->instanceID
            Dictionary<string, int> uniqueCardIds = new Dictionary<string, int>();
            foreach (int instanceID in instanceIdToName.Keys)
            {
                if (!uniqueCardIds.ContainsKey(instanceIdToName[instanceID]))
                {
                    uniqueCardIds[instanceIdToName[instanceID]] = instanceID;
                }
            }

            // Filter all AAMs so that the InstanceIDs we end up with are those contained in uniqueCardIds.values
            return actions.Where(aam => aam.Card1Id == -1 || uniqueCardIds.ContainsValue(aam.Card1Id)).ToList();
        }

        public static bool CanProbablyPayForBoth(
            CGameState gameState,
            AvailableActionModel firstActionModel,
            AvailableActionModel secondActionModel,
            PlayerSide playerSide
        )
        {
            Costs firstCosts = GetActionCosts(gameState, firstActionModel, false);
            Costs secondCosts = GetActionCosts(gameState, secondActionModel, false);
            // Both clicks and credits must fit. Credits are compared against the base pool only.
            bool clickCostRequirement = firstCosts.Clicks + secondCosts.Clicks
                <= gameState.GetRemainingClicks(playerSide);
            bool creditCostRequirement = firstCosts.Credits + secondCosts.Credits
                <= gameState.GetBaseCreditPoolForPlayer(playerSide);
            return !(!clickCostRequirement || !creditCostRequirement);
        }

        public static int GetEffectiveRemainingClicks(CGameState gameState, PlayerSide playerSide)
        {
            int clicksRemaining = gameState.GetRemainingClicks(playerSide);
            // If we're in the middle of a run, we have an invisible click gained towards the end of our run that the GameState cannot reflect
            if (clicksRemaining > 0 && gameState.HACK_GetTimingEngine().GetTopExecutionContextOrNull() != null)
            {
                clicksRemaining += 1;
            }

            return clicksRemaining;
        }

        public static List<CardInstance> GetUpcomingIceCards(CGameState gameState)
        {
            int upcomingIceCount = gameState.IceRemainingInRun;
            RunState runState = gameState.RunState;
            Server runServer = gameState.HACK_GetTimingEngine().GetRunServer();
            if (runServer != null)
            {
                // At the start of a run, you access all cards when hitting an encounter with no premade choices. IceRemainingInRun still gives you 1 less than that, so we need to manually correct the value
                if (runState == RunState.Initiation_Announce)
                {
                    upcomingIceCount = runServer.Ice.Count;
                }
                // Every other time we don't have to do anything, gamestate does every encounter but the first
                else if (gameState.EncounteredIce != null)
                {
                    // This may not look right. But think you have 1 ICE left on a server, and are currently encountering it. That means you've encountered 2 ice, and there's 1 remaining. (0ish is handled by if)
                    upcomingIceCount--;
                }

                if (upcomingIceCount > 0)
                {
                    // The upcoming ice are the first upcomingIceCount entries of the server's
                    // list. Reversing them puts the next ice to be met first, which
                    // GetNextUpcomingIceCardOrNull relies on.
                    List<CardInstance> ret = runServer.Ice.GetRange(0, upcomingIceCount);
                    ret.Reverse();
                    return ret;
                }
            }

            // Outside a run, or with no ice left, the result is empty.
            return new List<CardInstance>();
        }

        public static CardInstance? GetNextUpcomingIceCardOrNull(CGameState gameState)
        {
            return GetUpcomingIceCards(gameState).FirstOrDefault();
        }

        /// <summary>
        /// Given a list of cards, retrieve the instanceIDs of cards whose title repeats that of an earlier card in the list (this discourages checking 3 cards with the same copy count)
        /// </summary>
        public static HashSet<int> GetDuplicateInstanceIdsToExclude(List<CardInstance> cards)
        {
            // The first card of each title is kept and the ids of later copies are returned. Zero
            // or one card gives an empty set.
            return cards.Count <= 1
                ? new HashSet<int>()
                : new HashSet<int>(
                    cards
                        .GroupBy(c => c.Info.Title)
                        .SelectMany(g => g.Skip(1))
                        .Select(c => c.InstanceID)
                );
        }
        
        /// <summary>
        /// - Simulates a scripted path on a copy of baseSession, with the given credit modifiers applied
        /// - If the path does not match, retries with more and more of the leading nodes skipped
        /// - If successful -> Trims nodes to the matching subpath and returns true
        /// - A Corporation ClickForCredit action in the path counts as a mismatch
        /// Sets "failureReason" to "" if possible, or a descriptive failure reason if not. Particularly useful for debugging why the ai isn't behaving how you expect!
        /// </summary>
        public static bool ValidateAndTrimPath(GameSession baseSession, List<BFSNode> nodes, out string failureReason, int corpCreditMod = 0, int runnerCreditMod = 0)
        {
            failureReason = string.Empty;

            if (nodes == null || nodes.Count == 0)
            {
                failureReason = "Path cache is null or empty";
                return false;
            }

            string bestFailureReason = "No valid matching subpath found";

            // We nibble nodes off of the start of our path until the remaining subpath matches
            for (int skippedNodes = 0; skippedNodes < nodes.Count; skippedNodes++)
            { 
                // We have to create a new GameSession here even if skippedNodes is 0, because the idx 0 node may have a game session pointer associated with it already
                GameSession simulatedGame = baseSession.CreateCopy();
                // With auto-choose off, every access choice surfaces as a request that the
                // scripted nodes can be matched against.
                simulatedGame.AutochooseAccessWhenOneChoice = false;
                // Clamped at 0, so a negative modifier cannot push credits below zero. For
                // example, 2 credits with -5 gives 0.
                simulatedGame.GameState.RunnerCredits = Math.Max(0, simulatedGame.GameState.RunnerCredits + runnerCreditMod);
                simulatedGame.GameState.CorpCredits = Math.Max(0, simulatedGame.GameState.CorpCredits + corpCreditMod);
                
                bool success = true;
                List<BFSNode> processedNodes = new List<BFSNode>();
                
                for (int idx = skippedNodes; idx < nodes.Count; idx++)
                {
                    BFSNode scriptedNode = nodes[idx];

                    AvailableActionsResponse scriptedActionResponse = scriptedNode.Response as AvailableActionsResponse;
                    if (scriptedActionResponse != null
                        && scriptedNode.DecidingPlayer == PlayerSide.Corporation
                        && scriptedActionResponse.ChosenAction.Type == PlayerActionType.ClickForCredit)
                    {
                        // Every failure overwrites bestFailureReason, so the reported reason comes
                        // from the last start offset tried.
                        bestFailureReason = $"Step {idx}: Encountered ClickForCredit action";
                        success = false;
                        break;
                    }

                    DecisionRequest request = simulatedGame.GetCurrentRequest();

                    if (request == null)
                    {
                        bestFailureReason = $"Step {idx}: Game state returned null DecisionRequest";
                        success = false;
                        break;
                    }

                    if (request.DecidingPlayer != scriptedNode.DecidingPlayer)
                    {
                        bestFailureReason = $"Step {idx}: Deciding player mismatch (Expected: {scriptedNode.DecidingPlayer}, Got: {request.DecidingPlayer})";
                        success = false;
                        break;
                    }

                    // Matching a node needs the deciding player and the response to agree with the
                    // simulated request.
                    bool isSatisfiedBy = request.IsSatisfiedBy(scriptedNode.Response, simulatedGame);

                    // Don't add bothResponses to processedNodes, so we can resume search if we encounter a stupid card strategy. ValidateAndTrimPath is only concerned with scripted paths
                    if (!isSatisfiedBy)
                    {
                        // When scriptedNode.Response has matching instanceIds and both parse as valid, this means we scripted a playCardFromGrip, but layered the playCardFromGrip to a SelectCreditSourcesResponse
                        // This implies that our playCardFromGrip was a BothResponses, and the nextnoderesponse is followLayeringResponse, so just continue running the loop
                        if (scriptedNode.Response is SelectCreditSourcesResponse
                            && nodes.Count > idx + 1
                            && request.IsSatisfiedBy(nodes[idx + 1].Response, simulatedGame)
                        )
                        {
                            // This node is neither submitted nor recorded, and the next node is
                            // checked against the same request.
                            continue;
                        }

                        // When passing, checks in the wrong direction on the first request. Allow that to slide
                        if ((scriptedNode.Response as AvailableActionsResponse)?.ChosenAction.Type == PlayerActionType.PassPriority
                            && processedNodes.Count == 0)
                        {
                            // Tolerated only before any node of this attempt has been submitted.
                            continue;
                        }

                        bestFailureReason =
                            $"Step {idx}: Request ({request}) not satisfied by response ({scriptedNode.Response})";
                        success = false;
                        break;
                    }
                    
                    int simulatedHistoryCount = simulatedGame.GameState.TurnHistory.Count + simulatedGame.GameState.LastTurnHistory.Count;
                    // The scripted node's Parent session is taken as the state the response was
                    // recorded against, so both history counts must agree before submitting.
                    int cachedAbilityCount = scriptedNode.Parent.Session.GameState.TurnHistory.Count + scriptedNode.Parent.Session.GameState.LastTurnHistory.Count;
                    if (simulatedHistoryCount != cachedAbilityCount)
                    {
                        bestFailureReason = $"Step {idx}: Run history ability count mismatch (Simulated: {simulatedHistoryCount}, Cached: {cachedAbilityCount})";
                        success = false;
                        break;
                    }

                    // Nodes are submitted only after every check passes, so processedNodes holds
                    // exactly the responses played.
                    simulatedGame.SubmitResponse(scriptedNode.Response, true);
                    processedNodes.Add(scriptedNode);
                }

                if (success)
                {
                    // If we had to skip subpaths to match, the path we take on the real game is this subpath, excluding the skipped nodes
                    nodes.Clear();
                    nodes.AddRange(processedNodes);
                    failureReason = string.Empty;
                    return true;
                }
            }

            // Reached only when no start offset produced a full match.
            failureReason = bestFailureReason;
            return false;
        }


        /// <summary>
        /// These keys must stay readable by ResolveServerFromKey. Remote servers are keyed by
        /// InstanceID.
        /// </summary>
        private static string GetServerKey(CGameState gameState, Server? server)
        {
            if (server == null)
            {
                return "null";
            }

            if (server == gameState.HQ)
            {
                return "HQ";
            }

            if (server == gameState.RnD)
            {
                return "RnD";
            }

            if (server == gameState.Archives)
            {
                return "Archives";
            }

            return "Remote:" + server.InstanceID;
        }

        private static Server? ResolveServerFromKey(CGameState gameState, string key)
        {
            switch (key)
            {
                case "null":
                    return null;
                case "HQ":
                    return gameState.HQ;
                case "RnD":
                    return gameState.RnD;
                case "Archives":
                    return gameState.Archives;
                default:
                    if (key.StartsWith("Remote:"))
                    {
                        int instanceId = int.Parse(key.Substring("Remote:".Length));
                        // A remote server that no longer exists resolves to null. A non-numeric
                        // suffix makes int.Parse throw.
                        return gameState.RemoteServers.FirstOrDefault(s => s.InstanceID == instanceId);
                    }

                    break;
            }

            // Any key not produced by GetServerKey ends here.
            throw new NotImplementedException("Unrecognized server key '" + key + "'");
        }
    }
}
