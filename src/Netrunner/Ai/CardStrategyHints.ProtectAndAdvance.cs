using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Picks the server with the lowest protection score (protection minus contents value),
        /// which is the one most in need of defence. A null result means a new remote server. The
        /// answer is memoised per state hash and ignoreArchives flag, so repeated calls in one
        /// state return the same server.
        /// </summary>
        private Server GetRecalculatedServerToProtect(CGameState gameState, bool ignoreArchives = false, Action<string> logFunc = null)
        {
            ulong protectionStateHash = GetProtectionStateHash(gameState);
            (ulong, bool) cacheKey = (protectionStateHash, ignoreArchives);

            // A hit stores only the server key. It is resolved against the live gameState so the
            // returned object belongs to this state.
            if (sCorpServerToProtectKeyByState.TryGetValue(cacheKey, out var cachedServerToProtectKey))
            {
                // The logged scores are whatever this state's shared score dictionary holds,
                // including entries written by GetServerProtectionScore.
                var cachedScores = sCorpProtectionScoresByState.GetOrAdd(protectionStateHash, _ => new ConcurrentDictionary<string, double>());
                if (logFunc != null)
                    logFunc("Server protection scores (cached): " + string.Join("; ", cachedScores.Select(ps => ps.Key + ": " + ps.Value.ToString("F2"))));
                return ResolveServerFromKey(gameState, cachedServerToProtectKey);
            }

            // This is the same per-state dictionary GetServerProtectionScore reads from, so the
            // writes below land in that shared cache too.
            var result = sCorpProtectionScoresByState.GetOrAdd(protectionStateHash, _ => new ConcurrentDictionary<string, double>());

            // All comparisons below use strict "<", so on a tie the earlier candidate keeps the
            // slot. The starting server beats HQ and R&D on equal scores, and earlier remotes beat
            // later ones.
            Server toReturn = gameState.HQ;
            if (gameState.RunnerId.Info.Faction == Faction.Shaper)
            {
                // Make Shapers never run HQ if possible
                toReturn = gameState.RnD;
            }
            double protectionScore = GetServerProtectionScore(gameState, toReturn);

            // For a Shaper runner, HQ still replaces R&D when it scores strictly lower.
            result["HQ"] = GetServerProtectionScore(gameState, gameState.HQ);
            if (result["HQ"] < protectionScore)
            {
                toReturn = gameState.HQ;
                protectionScore = result["HQ"];
            }

            result[nameof(CGameState.RnD)] = GetServerProtectionScore(gameState, gameState.RnD);
            if (result[nameof(CGameState.RnD)] < protectionScore)
            {
                toReturn = gameState.RnD;
                protectionScore = result[nameof(CGameState.RnD)];
            }

            foreach (Server server in gameState.RemoteServers)
            {
                string id = server.ToString();
                double protScore = GetServerProtectionScore(gameState, server);
                if (IsScoringServer(gameState, server))
                {
                    // If the runner can probably get through to this server and steal,
                    // weight protecting it more. Scoring points is more valuable than
                    // protecting HQ, so counter that.
                    protScore -= GetCountHighValueTargetsInHand(gameState, null);
                }
                // The stored score includes the high value target adjustment, so it can differ
                // from the raw GetServerProtectionScore value for this remote.
                result[id] = protScore;

                if (protScore < protectionScore)
                {
                    toReturn = server;
                    protectionScore = protScore;
                }
            }

            // Consider creating a new remote server
            if (GetEmptyProtectedRemotes(gameState).Count == 0)
            {
                // The "null" entry stands for installing into a new remote. It is only a candidate
                // when no empty protected remote already exists.
                result["null"] = GetServerProtectionScore(gameState, null);
                if (result["null"] < protectionScore)
                {
                    toReturn = null;
                    protectionScore = result["null"];
                }
            }

            // If runner is likely to steal with this run, go ahead and protect the remote
            // server with the high value targer, even if something else is "weaker"
            // (or protection is tied). However, don't protect unprotected high value target
            // servers over remote servers with already installed assets/agendas.
            if (toReturn == null || toReturn is RemoteServer)
            {
                if (GetCountHighValueTargetsInstalledAllServers(gameState) > 0)
                {
                    // There are high value targets installed
                    if (GetCountHighValueTargetsInServer(gameState, toReturn, null) == 0)
                    {
                        // The new server isn't one with a HVT - don't weaken the chosen
                        // server relative to the server with HVT
                        toReturn = GetHighValueTargetServer(gameState);
                    }
                }
            }

            // Archives is checked last, so it can override every earlier choice, including the
            // redirect to the high value target server. The redirect does not update
            // protectionScore, so Archives is compared against the score chosen before it.
            if (!ignoreArchives)
            {
                result[nameof(CGameState.Archives)] = GetServerProtectionScore(gameState, gameState.Archives);
                if (result[nameof(CGameState.Archives)] < protectionScore)
                {
                    toReturn = gameState.Archives;
                    protectionScore = result[nameof(CGameState.Archives)];
                }
            }

            if (logFunc != null)
                logFunc("Server protection scores: " + string.Join("; ", result.Select(ps => ps.Key + ": " + ps.Value.ToString("F2"))));

            // TryAdd keeps the first answer stored for a key. With concurrent callers, a later
            // result is returned but not cached.
            sCorpServerToProtectKeyByState.TryAdd(cacheKey, GetServerKey(gameState, toReturn));
            return toReturn;
        }

        /// <summary>
        /// Archives is a candidate here.
        /// </summary>
        public Server GetServerToProtect(CGameState gameState, Action<string> logFunc = null)
        {
            return GetRecalculatedServerToProtect(gameState, false, logFunc);
        }

        /// <summary>
        /// Archives is never chosen here.
        /// </summary>
        public Server GetServerToProtectIgnoreArchives(CGameState gameState, Action<string> logFunc = null)
        {
            return GetRecalculatedServerToProtect(gameState, true, logFunc);
        }

        /// <summary>
        /// Returns the first card, in preference order, that passes the advancement rules. If none
        /// does, it returns optionCards[0] in its original order, or null when allowNull. An empty
        /// list with allowNull false throws from the index.
        /// </summary>
        public CardInstance? GetBestCardToAdvance(CGameState gameState, List<CardInstance> optionCards, bool isFree = false, bool allowNull = false, Action<string> logFunc = null)
        {
            // Public cards sort first (key -1), then unrezzed ice (1), then everything else (100).
            // Within a group, unrezzed ice with no tokens goes after the rest.
            foreach (CardInstance card in optionCards.OrderBy(x => (x.GetFinalSubtypes().Contains(Subtype.Public)) ? 0 - 1 : ((x.IsIce && !x.IsRezzed) ? 1 : 100)).ThenBy(x => (x.AdvancementTokens == 0 && (x.IsIce && !x.IsRezzed)) ? 1 : 0).ToList())
            {
                Server cardServer = card.Server!;

                // Don't prefer installing things into the server being run in most cases
                if (!IsInstalledCardObsolete(gameState, card) &&
                    (gameState.CurrentServer == null || cardServer != gameState.CurrentServer || card.Info.Type == CardType.ICE || !IsCardKnownToRunner(card)))
                {
                    // Prefer to advance to the server to protect or to HQ when possible
                    Server serverToProtect = GetServerToProtect(gameState, logFunc: logFunc);
                    bool goodPref = false;

                    int curAdv = card.AdvancementTokens;
                    int advLimit = GetAdvancementLimit(gameState, card);

                    // Public cards are always preferred. The token and limit checks below still
                    // apply.
                    if (card.GetFinalSubtypes().Contains(Subtype.Public))
                    {
                        goodPref = true;
                    }
                    else if (card.Info.Type == CardType.Agenda)
                    {
                        // Protection minus contents is the same difference
                        // GetServerProtectionScore uses. A higher value here means a better place
                        // to keep the agenda.
                        double serverValue = GetServerCurrentProtectionValue(gameState, cardServer);
                        double hqValue = GetServerCurrentProtectionValue(gameState, gameState.HQ);
                        double archivesValue = GetServerCurrentProtectionValue(gameState, gameState.Archives);
                        if (archivesValue < GetChanceArchivesIsBackdoorToHQ(gameState) * hqValue)
                        {
                            // A lot of time the corp only has 1 card in hand so putting an agenda in archives
                            // can be futile if the runner does a trace.
                            hqValue = archivesValue;
                        }

                        serverValue -= GetServerContentsValue(gameState, cardServer);
                        hqValue -= GetServerContentsValue(gameState, gameState.HQ);
                        // The agenda is worth advancing in place if its server is not weak, or if
                        // that server still beats HQ (or Archives when Archives is the cheaper way
                        // in).
                        goodPref = !IsServerProtectionWeak(gameState, cardServer, PlayerSide.Corporation) || serverValue > hqValue;
                    }
                    else if (card.Info.Type == CardType.ICE)
                    {
                        if (isFree)
                        {
                            // If we're not spending any clicks on it (like with Closed Accounts) then
                            // protection arguments don't quite hold up; it's good protection to basically
                            // burn our ICE resources into Closed Accounts using advancements, but we need
                            // to do that. When it's free, just do it.
                            goodPref = true;
                        }
                        else if (serverToProtect == cardServer && (GetCurrentOverDraw(gameState, PlayerSide.Corporation) >= GetMaxOverDraw(gameState, PlayerSide.Corporation) || gameState.RnD.Deck.Count < CorpStrategyParameters.RnDCountDangerThreshold))
                        {
                            // Don't preferentially install ICE in the protected server unless it is
                            // advanceable and we can afford to install it already
                            if (card.IsRezzed)
                            {
                                // Don't bother rezzing, but do it
                                goodPref = true;
                            }
                            else
                            {
                                // See if this ICE is advanceable to the limit and vulnerable or something

                                // Try advancing and pass when asked to
                                GameSession simulatedSession = gameState.HACK_GetGameSession().CreateCopy();
                                // The simulation runs on a copy of the session, so nothing here
                                // changes the real game. It advances this card whenever that
                                // action is offered, otherwise passes, and picks this card when a
                                // card choice is requested.
                                CardInstance? copiedCard = null;
                                var choice = simulatedSession.GetCurrentRequest();
                                // The loop ends when the card reaches its limit, when neither
                                // advance nor pass is offered, when this card cannot satisfy a
                                // card choice, or on any other request type.
                                while (choice is AvailableActionsRequest || choice is ChooseCardsRequest)
                                {
                                    if (choice is AvailableActionsRequest actionsRequest)
                                    {
                                        if (actionsRequest.Actions.Any(x => x.Type == PlayerActionType.Advance && x.Card1Id == card.InstanceID))
                                        {
                                            simulatedSession.SubmitResponse(new AvailableActionsResponse { ChosenAction = actionsRequest.Actions.First(x => x.Type == PlayerActionType.Advance && x.Card1Id == card.InstanceID) }, true);
                                        }
                                        else if (actionsRequest.Actions.Any(x => x.Type == PlayerActionType.PassPriority))
                                        {
                                            simulatedSession.SubmitResponse(new AvailableActionsResponse { ChosenAction = actionsRequest.Actions.First(x => x.Type == PlayerActionType.PassPriority) }, true);
                                        }
                                        else
                                            break;
                                    }
                                    else if (choice is ChooseCardsRequest cardsChoice)
                                    {
                                        if (cardsChoice.IsSatisfiedBy(new ChooseCardsResponse { ChosenCards = new List<int> { card.InstanceID } }, simulatedSession))
                                        {
                                            simulatedSession.SubmitResponse(new ChooseCardsResponse { ChosenCards = new List<int> { card.InstanceID } }, true);
                                        }
                                        else
                                            break;
                                    }
                                    else
                                        break;

                                    // The card is re-fetched from the simulated state after each
                                    // response because the live instance's tokens do not change.
                                    copiedCard = simulatedSession.GameState.GetInstanceFromId(card.InstanceID);

                                    if (copiedCard != null && copiedCard.AdvancementTokens >= advLimit)
                                        break;

                                    choice = simulatedSession.GetCurrentRequest();
                                }

                                copiedCard = simulatedSession.GameState.GetInstanceFromId(card.InstanceID);
                                if (copiedCard != null)
                                {
                                    // The ice is preferred only if, after the simulated
                                    // advancements and their costs, the corp can still pay its rez
                                    // cost.
                                    goodPref = simulatedSession.GameState.CanPayCosts(copiedCard, simulatedSession.GameState.GetRezCost(copiedCard), SpendingType.Rez, PlayerSide.Corporation, null);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non agenda or tic; prefer to store in HQ over advancing
                        goodPref = (serverToProtect != cardServer);
                    }

                    // If we've already got tokens on it and it's not ice, just advance it again - we have to,
                    // as it just sits in our score area yielding no points if it doesn't hit the threshold. If the card is being
                    // advanced for free (ala Closed Accounts), things can score beyond their token count; don't over-protect
                    bool shouldAdvance = false;
                    // Non-ice cards that already carry tokens are advanced regardless of
                    // preference.
                    if (curAdv > 0 && card.Info.Type != CardType.ICE)
                    {
                        shouldAdvance = true;
                    }
                    else if (goodPref)
                    {
                        // Unless the advance is free, the card is chosen only if this turn's
                        // clicks and credits can reach its limit. For example, 3 clicks and 5
                        // credits reach a limit of 3 but not 4.
                        if (isFree || GetPotentialAdvancement(gameState, card, assumeClicks: -1) >= advLimit)
                        {
                            shouldAdvance = true;
                        }
                    }

                    // At or past the limit, the over-advance hint alone decides, overriding both
                    // rules above.
                    if (curAdv >= advLimit)
                    {
                        shouldAdvance = IsCardUsefulFor(gameState, card, For.OverAdvance);
                    }

                    if (shouldAdvance)
                    {
                        return card;
                    }
                }
            }

            // This fallback ignores both the sorted order and every check above.
            if (!allowNull)
                return optionCards[0];
            else
                return null;
        }

        // Same as GetBestCardToAdvance, but returns null if there isn't any good card to advance
        public CardInstance? GetBestCardToAdvanceOrNull(CGameState gameState, List<CardInstance> optionCards, bool isFree = false)
        {
            return GetBestCardToAdvance(gameState, optionCards, isFree, allowNull: true);
        }

        /// <summary>
        /// The order of preference is any agenda, then the first card the runner does not know,
        /// then the non-agenda helper. Empty input returns null only when allowNull is set;
        /// otherwise it throws.
        /// </summary>
        public CardInstance? GetBestCardToMoveFromArchivesToRnD(CGameState gameState, List<CardInstance> cardsToChooseFrom, bool willShuffle, bool allowNull = false, bool onlyTheBest = false)
        {
            if (cardsToChooseFrom.Count < 1)
            {
                if (!allowNull)
                    throw new Exception("GetBestCardToMoveFromArchivesToRnD called with empty list and allowNull=false?");
                return null;
            }

            // If there is anything or only want to move once, this is the most important
            var bestAgenda = cardsToChooseFrom.FirstOrDefault(c => c.Info.Type == CardType.Agenda);
            if (bestAgenda != null)
                return bestAgenda;

            var unknownRDYet = cardsToChooseFrom.FirstOrDefault(c => !IsCardKnownToRunner(c));
            if (unknownRDYet != null)
                return unknownRDYet;

            // !willShuffle fills the helper's willBeRevealed parameter.
            return GetBestNonAgendaCardToMoveToHQOrNull(gameState, cardsToChooseFrom, !willShuffle, null, onlyTheBest);
        }

        public CardInstance? GetBestCardToMoveFromArchivesToRnDOrNull(CGameState gameState, List<CardInstance> cardsToChooseFrom, bool willShuffle, bool onlyTheBest = false)
        {
            return GetBestCardToMoveFromArchivesToRnD(gameState, cardsToChooseFrom, willShuffle, allowNull: true, onlyTheBest: onlyTheBest);
        }

        // Returns the best cards for the corp to move from archives to R&D given a number of clicks
        public List<CardInstance> GetBestCardsToMoveFromArchivesToRnD(CGameState gameState, List<CardInstance> cardsToChooseFrom, bool willShuffle, int minCardsToMove, int maxCardsToMove = -1, bool onlyTheBest = false)
        {
            // A negative max means exactly minCardsToMove cards. A max below 1 returns an empty
            // list.
            if (maxCardsToMove < 0)
                maxCardsToMove = minCardsToMove;
            if (maxCardsToMove < minCardsToMove)
                throw new Exception("maxCardsToMove cannot be less than minCardsToMove");
            if (cardsToChooseFrom.Count < minCardsToMove)
                throw new Exception("cardsToChooseFrom must contain at least minCardsToMove");
            if (maxCardsToMove < 1)
                return new List<CardInstance>();

            List<CardInstance> inCardsSorted = cardsToChooseFrom.ToList();
            List<CardInstance> unsortedResult = new List<CardInstance>();

            // The count check above keeps the list non-empty for each mandatory pick, so the
            // non-null overload never reaches its empty-list exception.
            while (unsortedResult.Count < minCardsToMove)
            {
                var best = GetBestCardToMoveFromArchivesToRnD(gameState, inCardsSorted, !willShuffle);
                unsortedResult.Add(best);
                inCardsSorted.Remove(best);
            }

            // Optional picks continue until the null-returning overload finds nothing worth moving
            // or max is reached.
            var goodOne = GetBestCardToMoveFromArchivesToRnDOrNull(gameState, inCardsSorted, willShuffle, onlyTheBest);
            while (goodOne != null && unsortedResult.Count < maxCardsToMove)
            {
                unsortedResult.Add(goodOne);
                inCardsSorted.Remove(goodOne);
                goodOne = GetBestCardToMoveFromArchivesToRnDOrNull(gameState, inCardsSorted, willShuffle, onlyTheBest);
            }

            return unsortedResult;
        }

        // Given a bunch of cards the corp sees at the top of R&D, rank them according to what
        // the runner sees
        public List<CardInstance> GetBestRnDTopCardsOrder(CGameState gameState, List<CardInstance> originalOrder, bool willBeRevealed)
        {
            var runServerID = GetRunServer(gameState)?.InstanceID;
            // When the runner is accessing R&D, the order is already known, so the cards are only
            // reversed: A,B,C becomes C,B,A.
            if (runServerID != null && runServerID == gameState.RnD.InstanceID)
            {
                // Runner knows the order already since they're accessing R&D
                // In reverse order since we're going to putting them back
                return originalOrder.OrderBy(x => -originalOrder.IndexOf(x)).ToList();
            }

            // Org total order to minimize the worst case of no HQ deck or something
            var inCardsSorted = originalOrder.ToList();
            var finalOrder = new List<CardInstance>();

            // Put the first agenda last
            if (gameState.HQ.Hand.None(c => c.Info.Type == CardType.Agenda))
            {
                var bestAgenda = inCardsSorted.FirstOrDefault(c => c.Info.Type == CardType.Agenda);

                if (bestAgenda != null)
                {
                    finalOrder.Add(bestAgenda);
                    inCardsSorted.Remove(bestAgenda);
                }
            }

            while (inCardsSorted.Count(c => c.Info.Type != CardType.Agenda) > 0)
            {
                // HQ is judged as the real hand plus everything already placed, so each pick
                // accounts for the earlier ones.
                var best = GetBestNonAgendaCardToMoveToHQOrNull(gameState, inCardsSorted.Where(c => c.Info.Type != CardType.Agenda).ToList(), willBeRevealed: willBeRevealed, overrideHQCards: gameState.HQ.Hand.Concat(finalOrder).ToList(), onlyTheBest: false);
                // Falling back to the first non-agenda removes one card per pass, so the loop
                // always terminates.
                if (best == null)
                    best = inCardsSorted.First(c => c.Info.Type != CardType.Agenda);

                finalOrder.Add(best);
                inCardsSorted.Remove(best);
            }

            // Anything else
            while (inCardsSorted.Count > 0)
            {
                finalOrder.Add(inCardsSorted[0]);
                inCardsSorted.Remove(inCardsSorted[0]);
            }

            return finalOrder;
        }

        /// <summary>
        /// Returns the cards to move from HQ to R&amp;D. Cards the helper picks as worth keeping
        /// are dropped from the candidates and never returned.
        /// </summary>
        public List<CardInstance> GetBestCardsToMoveFromHQToRnD(CGameState gameState, List<CardInstance> cardsToChooseFrom, bool willShuffle, int minCardsToMove, int maxCardsToMove = int.MaxValue)
        {
            if (maxCardsToMove < minCardsToMove)
                throw new Exception("maxCardsToMove cannot be less than minCardsToMove");
            if (cardsToChooseFrom.Count < minCardsToMove)
                throw new Exception("cardsToChooseFrom must contain at least minCardsToMove");
            if (maxCardsToMove < 1)
                return new List<CardInstance>();

            // There are a couple special cases:
            // 1. If we're ok with the archives being the top card of the deck, we can just use as
            //    many special spots as possible in HQ
            // 2. We can move at most (current size of hand - int) cards
            int maxGenericCardsAfterAgendas = gameState.HQ.Hand.Count - gameState.GetMaxHandSize(PlayerSide.Corporation) - GetCountCardsLikelyToBeRemovedFromHandThisTurn(gameState, PlayerSide.Corporation);
            // Cards over hand size force a larger minimum. With a hand of 8, a max hand size of 5
            // and 1 card likely to leave this turn, the excess is 2, so a minimum of 0 becomes
            // min(2, maxCardsToMove).
            if (minCardsToMove < maxGenericCardsAfterAgendas)
                minCardsToMove = Math.Min(maxGenericCardsAfterAgendas, maxCardsToMove);

            var inCardsSorted = cardsToChooseFrom.ToList();
            var unsortedResult = new List<CardInstance>();
            var isRunServerHQ = (GetRunServer(gameState) is HQ);
            // With a shuffle, or while the runner is accessing HQ, order in R&D does not matter.
            bool easySort = willShuffle || isRunServerHQ;

            // Sorting by agenda points makes the highest-point agenda the first one moved or held
            // back.
            inCardsSorted = inCardsSorted.OrderByDescending(c => c.GetFinalAgendaPoints()).ToList();
            if (easySort)
            {
                // Move agendas first
                while (unsortedResult.Count < maxCardsToMove && (inCardsSorted.Count(c => c.Info.Type == CardType.Agenda) > 1 || (inCardsSorted.Any(c => c.Info.Type == CardType.Agenda) && isRunServerHQ)))
                {
                    // Outside an HQ run, one agenda is always left among the candidates. During an
                    // HQ run every agenda may go, up to maxCardsToMove.
                    var agenda = inCardsSorted.First(c => c.Info.Type == CardType.Agenda);
                    inCardsSorted.Remove(agenda);
                    unsortedResult.Add(agenda);
                }
            }
            else
            {
                // Get back agendas to ensure we have at least one agenda if it's a choice
                while (inCardsSorted.Count > minCardsToMove && inCardsSorted.Any(c => c.Info.Type == CardType.Agenda))
                {
                    // Agendas leave the candidates, and so stay in HQ, while more than
                    // minCardsToMove candidates remain.
                    var agenda = inCardsSorted.First(c => c.Info.Type == CardType.Agenda);
                    inCardsSorted.Remove(agenda);
                }
            }

            // Now move cards to ensure we are only installing cards where they matter
            var realHand = gameState.HQ.Hand.ToHashSet();
            // realHand grows with each kept card, so the helper judges each further card against
            // the hand as it would then be.
            var goodOne = GetBestNonAgendaCardToMoveToHQOrNull(gameState, inCardsSorted, willBeRevealed: !willShuffle, overrideHQCards: realHand.ToList(), onlyTheBest: false);
            // Keeping stops once keeping one more would leave fewer than minCardsToMove cards to
            // move.
            while (goodOne != null && unsortedResult.Count + inCardsSorted.Count > minCardsToMove)
            {
                realHand.Add(goodOne);
                inCardsSorted.Remove(goodOne);
                goodOne = GetBestNonAgendaCardToMoveToHQOrNull(gameState, inCardsSorted, willBeRevealed: !willShuffle, overrideHQCards: realHand.ToList(), onlyTheBest: false);
            }

            // Anything else
            while (unsortedResult.Count < minCardsToMove && inCardsSorted.Count > 0)
            {
                // The remaining candidates fill up to the minimum in agenda-points order.
                var def = inCardsSorted.First();
                unsortedResult.Add(def);
                inCardsSorted.Remove(def);
            }

            return unsortedResult;
        }

        public CardInstance? GetBestCardToMoveFromRnDToHQ(CGameState gameState, List<CardInstance> cardsToChooseFrom, bool willShuffle)
        {
            // Moves all but one card back, so the one not chosen is the card for HQ. A single card
            // returns that card, and an empty list returns null.
            return cardsToChooseFrom.Except(GetBestCardsToMoveFromHQToRnD(gameState, cardsToChooseFrom, willShuffle, cardsToChooseFrom.Count - 1, cardsToChooseFrom.Count - 1)).FirstOrDefault();
        }
    }
}
