/*
 * Gives the AI its ice and icebreaker judgements. It answers numeric and server choices for card
 * abilities, ranks central and remote servers by protection, and picks ice to target or to leave
 * unrezzed for an ambush. It also estimates what one breaker would pay to get through a set of
 * ice, chooses breakers the runner still lacks, and splits ice by whether the Corp can afford it.
 * Most methods score candidates through other members of the class, such as GetHintResults,
 * GetServerProtectionScore and GetIceThreatScore, and keep the top one. Hint results are always
 * ranked by primary, then secondary, then tertiary score, all descending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Netrunner.Cards;
using Netrunner.Engine;
using UnityEngine;


namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Returns -1 when there is no invocation data or it has no source card; otherwise packs
        /// the bounds and the trace link limit into hint data and lets GetBestNumericChoice decide.
        /// </summary>
        public int GetBestCardAbilityNumericChoice(CGameState gameState, AbilityInvocationData abilityInvocationData, int minimum, int maximum, int maxRunnerLinkIfTracing)
        {
            CardInstance ci = null;
            if (abilityInvocationData != null)
                ci = abilityInvocationData.SourceCard;
            if (ci == null)
                return -1;
            NumericChoiceForAbilityHintData cardAdviceData = new NumericChoiceForAbilityHintData(gameState, minimum, maximum, maxRunnerLinkIfTracing, abilityInvocationData);
            return (GetBestNumericChoice(cardAdviceData));
        }

        /// <summary>
        /// Returns null when no ServerChoice hint produced a result or the winner carries no
        /// server. A multi-server answer takes precedence over a single Server, which is wrapped in
        /// a one-item list.
        /// </summary>
        public List<Server> GetBestServersChoiceOrNull(CardStrategyHintData cardStrategyHintData)
        {
            var strategyResultList = GetHintResults(cardStrategyHintData, For.ServerChoice);

            if (strategyResultList.Count == 0)
                return null;

            // First() cannot fail because the empty case has already returned. LINQ ordering is
            // stable, so among results with equal score triples the one GetHintResults listed
            // first wins.
            var best = strategyResultList.OrderByDescending(adviceResult => adviceResult.PrimaryScore).ThenByDescending(adviceResult => adviceResult.SecondaryScore).ThenByDescending(adviceResult => adviceResult.TertiaryScore).First();
            if (best.Servers != null)
                return best.Servers;
            if (best.Server != null)
                return new List<Server>() { best.Server };
            return null;
        }

        /// <summary>
        /// Passes the server options in as hint data and returns the first server of the winning
        /// answer, or null when the source card is missing or no hint answered.
        /// </summary>
        public Server GetBestCardAbilityServer(CGameState gameState, AbilityInvocationData abilityInvocationData, List<Server> serverOptions)
        {
            CardInstance ci = null;
            if (abilityInvocationData != null)
                ci = abilityInvocationData.SourceCard;
            if (ci == null)
                return null;

            ServerChoiceForAbilityHintData cardAdviceData = new ServerChoiceForAbilityHintData(gameState, serverOptions, abilityInvocationData);
            List<Server> strategyServers = GetBestServersChoiceOrNull(cardAdviceData);
            if (strategyServers == null)
                return null;

            return strategyServers.FirstOrDefault();
        }

        /// <summary>
        /// Picks the central server with the highest protection score. Comparisons are strict, so
        /// the starting server wins ties: it is R&amp;D against a Criminal runner and HQ otherwise.
        /// For example, if HQ and R&amp;D both score 3.0, a Criminal runner gets R&amp;D and anyone
        /// else gets HQ. Archives is checked last and has to beat the leader outright.
        /// </summary>
        public Server GetMostProtectedCentralServer(CGameState gameState)
        {
            Server bestServer = (gameState.RunnerId.Info.Faction != Faction.Criminal) ? gameState.HQ : gameState.RnD;
            double topScore = GetServerProtectionScore(gameState, bestServer);
            if (bestServer != gameState.HQ)
            {
                double score = GetServerProtectionScore(gameState, gameState.HQ);
                if (score > topScore)
                {
                    topScore = score;
                    bestServer = gameState.HQ;
                }
            }
            if (bestServer != gameState.RnD)
            {
                double score = GetServerProtectionScore(gameState, gameState.RnD);
                if (score > topScore)
                {
                    topScore = score;
                    bestServer = gameState.RnD;
                }
            }

            double archiveScore = GetServerProtectionScore(gameState, gameState.Archives);
            if (archiveScore > topScore)
            {
                topScore = archiveScore;
                bestServer = gameState.Archives;
            }

            return bestServer;
        }

        /// <summary>
        /// Returns remotes that have at least one ice but nothing worth stealing, sorted from
        /// highest to lowest current protection value.
        /// </summary>
        public List<RemoteServer> GetEmptyProtectedRemotes(CGameState gameState)
        {
            var rs = new List<RemoteServer>();
            var scores = new List<double>();

            foreach (var remoteServer in gameState.RemoteServers)
            {
                // Only agendas and assets that are not obsolete make a remote non-empty; any other
                // card type in the root is ignored.
                bool empty = true;
                foreach (var card in remoteServer.Root)
                {
                    if (card.Info.Type == CardType.Agenda || card.Info.Type == CardType.Asset)
                    {
                        if (!IsInstalledCardObsolete(gameState, card))
                        {
                            empty = false;
                        }
                    }
                }
                if (remoteServer.Ice.Count > 0 && empty)
                {
                    var score = GetServerCurrentProtectionValue(gameState, remoteServer);
                    // The index stops at the first score that is not strictly greater, so a new
                    // score goes ahead of existing equal ones: inserting 3 into [5, 3] gives [5,
                    // new 3, old 3]. The rs and scores lists are kept in step by inserting at the
                    // same index.
                    var i = 0;
                    while (i < scores.Count && scores[i] > score)
                        i++;
                    {
                        rs.Insert(i, remoteServer);
                        scores.Insert(i, score);
                    }
                }
            }
            return rs;
        }

        /// <summary>
        /// Returns null unless the server is the one currently being run, the Corp's base credits
        /// are below 6 and CorpStrategy treats the server as an ambush server. The log line is
        /// written either way.
        /// </summary>
        public static CardInstance GetBestIceToLeaveUnrezzedForAmbush(CGameState gameState, Server server, Action<string> logFunc = null)
        {
            CardInstance best = null;

            if (server == gameState.HACK_GetTimingEngine().GetRunServer() && gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) < 6 && CorpStrategy.IsAmbushServer(server))
            {
                foreach (var iceCard in server.Ice)
                {
                    if (!iceCard.IsRezzed)
                    {
                        var list = iceCard.GetFinalSubroutineTextList();
                        foreach (var subtext in list)
                        {
                            // The substring leaves out the first letter, so "End the run" and "end
                            // the run" both match.
                            if (subtext.Contains("nd the run"))
                            {
                                if (best == null)
                                    best = iceCard;
                                else
                                {
                                    // The most expensive qualifying ice to rez wins; on equal rez
                                    // cost the earlier ice in server.Ice stays the choice.
                                    if (gameState.GetRezCost(iceCard).Credits > gameState.GetRezCost(best).Credits)
                                        best = iceCard;
                                }
                            }
                        }
                    }
                }
            }

            if (logFunc != null)
            {
                // With no choice, best?.Info.Title is null and concatenates as an empty title.
                logFunc("Best ice to leave unrezzed for ambush is: " + best?.Info.Title);
            }

            return best;
        }

        /// <summary>
        /// Returns the ice the runner should most fear. Ice must pass a cost filter and have a
        /// threat score above RunnerStrategyParameters.IceThreatThreshold. Winners are ordered by
        /// the cached potential of their server (0 if none is cached), then threat score, then
        /// current strength. Ice in cardsToIgnore is still scored but is returned only when nothing
        /// else qualifies and preferIgnoredIceOverNull is set; otherwise the result is null.
        /// </summary>
        public CardInstance GetHighestThreatScoreIce(CGameState gameState, int minimumPrintedRezCost = -1, List<CardInstance> cardsToIgnore = null, bool preferIgnoredIceOverNull = false)
        {
            if (cardsToIgnore == null)
                cardsToIgnore = new List<CardInstance>();
            var serverPotentials = new Dictionary<Server, double>();
            foreach (var server in gameState.Servers)
            {
                serverPotentials[server] = GetCachedServerPotentialOrFallback(server, 0);
            }

            List<CardInstance> validIce = new List<CardInstance>();
            List<CardInstance> ignoredValidIce = new List<CardInstance>();
            var threatScores = new Dictionary<CardInstance, double>();
            var strengths = new Dictionary<CardInstance, double>();
            foreach (var server in serverPotentials.Keys)
            {
                foreach (var card in server.Ice)
                {
                    // The later sort looks up serverPotentials[c.Server], so an ice whose Server
                    // differs from the server listing it would be ranked under the wrong
                    // potential; the method throws instead.
                    if (card.Server != server)
                        throw new Exception("ICE card's .Server property doesn't match reality?");
                    int cost = -1;
                    bool known = IsCardKnownToRunner(card);
                    if (known)
                        cost = card.Info.Cost;
                    var additionalCosts = gameState.GetAdditionalCosts(card, server, SpendingType.Rez);

                    // Ice the runner does not know keeps cost -1, so with the default minimum of
                    // -1 every ice passes. Take a minimum of 4: known ice costing 3 is skipped
                    // unless it has an additional rez cost, and unknown ice is always skipped.
                    if (cost >= minimumPrintedRezCost || (known && additionalCosts != null && additionalCosts.Count > 0))
                    {
                        threatScores[card] = GetIceThreatScore(gameState, card, cardsToIgnore);
                        if (threatScores[card] > RunnerStrategyParameters.IceThreatThreshold)
                        {
                            strengths[card] = card.GetFinalStrength();
                            if (cardsToIgnore.Contains(card))
                                ignoredValidIce.Add(card);
                            else
                                validIce.Add(card);
                        }
                    }
                }
            }
            if (validIce.Count > 0)
            {
                validIce = validIce.OrderByDescending(c => serverPotentials[c.Server]).ThenByDescending(c => threatScores[c]).ThenByDescending(c => strengths[c]).ToList();
                return validIce[0];
            }
            if (preferIgnoredIceOverNull && ignoredValidIce.Count > 0)
            {
                ignoredValidIce = ignoredValidIce.OrderByDescending(c => serverPotentials[c.Server]).ThenByDescending(c => threatScores[c]).ThenByDescending(c => strengths[c]).ToList();
                return ignoredValidIce[0];
            }

            return null;
        }

        /// <summary>
        /// Where is deferred, so the filter runs again each time the result is enumerated and
        /// reflects the state at that moment.
        /// </summary>
        public IEnumerable<CardInstance> GetActiveCardsRequiringStealthCredits(CGameState gameState)
        {
            return gameState.ActiveCardInstances.Where(c => IsCardWhichRequiresStealthCredits(gameState, c));
        }

        /// <summary>
        /// Lists every card the estimating player believes could be accessed on the server, using
        /// that player's knowledge stream. Each physical card can map to several possible
        /// identities; these are merged without duplicates in first-seen order. A null server gives
        /// an empty list.
        /// </summary>
        public List<CardInstance> GetPossibleCardsThatCouldBeAccessed(CGameState gameState, Server server, PlayerSide estimatingPlayer)
        {
            var aiStream = estimatingPlayer == PlayerSide.Corporation ? mCorpAiKnowledgeStream : mRunnerAiKnowledgeStream;

            var possibleCards = new List<CardInstance>();

            if (server == null)
                return possibleCards;
            var cardsToCheck = new List<CardInstance>();
            cardsToCheck.AddRange(server.Root);
            var hq = server as HQ;
            if (hq != null)
                cardsToCheck.AddRange(hq.Hand);
            else
            {
                var archives = server as Archives;
                if (archives != null)
                    cardsToCheck.AddRange(archives.Discard);
                else
                {
                    var rnd = server as RnD;
                    if (rnd != null)
                    {
                        // Checks one card plus the cached extra accesses from the front of the
                        // deck, capped at the deck size. With 2 extra accesses and a 10-card deck,
                        // the first 3 cards are checked.
                        var checkSize = 1 + GetCachedServerExtraAccessOrFallback(server, 0);
                        for (int i = 0; i < checkSize && i < rnd.Deck.Count; i++)
                        {
                            cardsToCheck.Add(rnd.Deck[i]);
                        }
                    }
                }
            }

            foreach (var card in cardsToCheck)
            {
                var cards = aiStream.GetPossibleCards(card, gameState).Keys.ToList();

                foreach (var possibleCard in cards)
                {
                    if (!possibleCards.Contains(possibleCard))
                        possibleCards.Add(possibleCard);
                }
            }

            return possibleCards;
        }

        /// <summary>
        /// Estimates the total cost for one breaker to pump to strength and break every subroutine
        /// on each ice in turn. Returns null if any ice is incompatible with the breaker, needs
        /// more strength than the breaker can pump, or has subroutines the breaker cannot break.
        /// </summary>
        public Costs? GetCostsToFullyBreakOrNull(CGameState gameState, CardInstance icebreaker, List<CardInstance> iceCards)
        {
            var totalBreakCost = Costs.NONE;
            int icebreakerStrength = icebreaker.GetFinalStrength();

            var strengthPaidAbility = icebreaker.GetFinalPaidAbilities().FirstOrDefault(a => a.Tags.Contains(AbilityTag.Pump));
            var autoBreakPaidAbility = icebreaker.GetFinalPaidAbilities().FirstOrDefault(a => a.Tags.Contains(AbilityTag.Icebreaking));

            int strengthPerStrengthAbility = 0;
            if (strengthPaidAbility != null && strengthPaidAbility.Instructions.Any())
            {
                var iad = new AbilityInvocationData(gameState, gameState.HACK_GetTimingEngine()) { SourceCard = icebreaker, SourceAbility = strengthPaidAbility };
                // The pump amount comes from evaluating the first instruction's effects and
                // reading the Modifier of the first StrengthModifierState it creates. If none is
                // found the amount stays 0, and any ice stronger than the breaker then gives null.
                var strengthStateChanger = strengthPaidAbility.Instructions[0].EffectsFunc(iad).OfType<StateCreationEffect>().Select(e => e.StateEffect).OfType<StrengthModifierState>().FirstOrDefault();
                if (strengthStateChanger != null)
                    strengthPerStrengthAbility = strengthStateChanger.Modifier;
            }

            int subsPerBreakerAbility = 0;
            if (autoBreakPaidAbility != null)
            {
                // An AutoBreakAmount of -1 means one use breaks all subroutines, 0 counts as one
                // subroutine per use, and any other value is the number broken per use.
                if (autoBreakPaidAbility.AutoBreakAmount == -1)
                    subsPerBreakerAbility = int.MaxValue;
                else if (autoBreakPaidAbility.AutoBreakAmount == 0)
                    subsPerBreakerAbility = 1;
                else
                    subsPerBreakerAbility = autoBreakPaidAbility.AutoBreakAmount;
            }

            foreach (var card in iceCards)
            {
                if (!IsCompatibleBreakerForIce(gameState, icebreaker, card, PlayerSide.Runner))
                    return null;

                var strengthDelta = card.GetFinalStrength() - icebreakerStrength;
                if (strengthDelta > 0)
                {
                    if (strengthPaidAbility == null || strengthPerStrengthAbility <= 0)
                        return null;

                    // Ceiling division: a strength gap of 5 with +2 per pump gives (5 + 1) / 2 = 3
                    // pumps.
                    var numStrUps = (strengthDelta + strengthPerStrengthAbility - 1) / strengthPerStrengthAbility;
                    var oneCost = gameState.GetModifiedCostForPaidAbility(strengthPaidAbility, icebreaker);
                    for (int i = 0; i < numStrUps; i++)
                        totalBreakCost = Costs.Combine(totalBreakCost, oneCost);
                    // Strength grows by the exact gap, not by the pumped total, and carries over
                    // to the next ice. With +2 pumps, a strength-1 breaker facing ice of strength
                    // 3 and then 4 pays one pump for each and ends at 4.
                    icebreakerStrength += strengthDelta;
                }

                var numSubs = card.GetFinalSubroutines().Count;
                if (numSubs > 0)
                {
                    if (autoBreakPaidAbility == null || subsPerBreakerAbility <= 0)
                        return null;

                    // Three subroutines at two per use need (3 + 1) / 2 = 2 uses; a break-all
                    // ability needs exactly one.
                    var numBreakerUps = subsPerBreakerAbility == int.MaxValue ? 1 : (numSubs + subsPerBreakerAbility - 1) / subsPerBreakerAbility;
                    var oneCost = gameState.GetModifiedCostForPaidAbility(autoBreakPaidAbility, icebreaker);
                    for (int i = 0; i < numBreakerUps; i++)
                        totalBreakCost = Costs.Combine(totalBreakCost, oneCost);
                }
            }

            // Costs.NONE is returned when every ice needs neither pumping nor breaking, including
            // when the list is empty.
            return totalBreakCost;
        }

        /// <summary>
        /// Returns the breaker subtypes, in the order given, that no Icebreaker-subtype card in the
        /// list carries. The default order is Fracter, Decoder, Killer. Cards without the
        /// Icebreaker subtype never cover a type. With an override of just AI, the result is [AI]
        /// unless an icebreaker with the AI subtype is present.
        /// </summary>
        public static List<Subtype> GetEssentialBreakerSubtypesNotInList(List<CardInstance> listToCheck, List<Subtype> overrideBreakerTypes = null)
        {
            List<Subtype> includedList = new List<Subtype>();

            var breakersInGrip = listToCheck.Where(card => card.GetFinalSubtypes().Contains(Subtype.Icebreaker)).ToList();

            List<Subtype> sortedBreakers = new List<Subtype>() { Subtype.Fracter, Subtype.Decoder, Subtype.Killer };
            if (overrideBreakerTypes != null)
                sortedBreakers = overrideBreakerTypes;
            foreach (var breakerType in sortedBreakers)
            {
                if (!breakersInGrip.Any(b => b.GetFinalSubtypes().Contains(breakerType)))
                    includedList.Add(breakerType);
            }

            return includedList;
        }

        public static List<Subtype> GetEssentialBreakerSubtypesNotInGripOrExclusions(CGameState gameState, List<CardInstance> exclusionCards, List<Subtype> overrideBreakerTypes = null)
        {
            var compositeList = new List<CardInstance>();
            // Grip cards and exclusion cards are pooled, so a breaker in either place counts as
            // already held.
            compositeList.AddRange(gameState.GetGripForPlayOrInstall());
            compositeList.AddRange(exclusionCards);

            return GetEssentialBreakerSubtypesNotInList(compositeList, overrideBreakerTypes);
        }

        public CardInstance GetBestIcebreakerFromListNotInGripOrInstalled(CGameState gameState, List<CardInstance> listCards)
        {
            // Installed cards act as exclusions, and the candidates are sorted by runner priority
            // first.
            return GetBestIcebreakerFromListNotInGripOrExclusions(gameState, listCards, gameState.GetInstalledCards());
        }

        public CardInstance GetAnyIcebreakerFromListNotInGripOrInstalled(CGameState gameState, List<CardInstance> listCards)
        {
            // Same as above but unsorted, so the first qualifying card in list order wins rather
            // than the highest priority one.
            return GetBestIcebreakerFromListNotInGripOrExclusions(gameState, listCards, gameState.GetInstalledCards(), false);
        }

        /// <summary>
        /// Returns cards from the list that carry a core breaker subtype still missing from grip
        /// and exclusions, in the list's order, which is runner priority when sortCards is true.
        /// Cards carrying none of the missing subtypes are left out. With an empty list the result
        /// is empty.
        /// </summary>
        public List<CardInstance> GetBestIcebreakersFromListNotInGripOrExclusions(CGameState gameState, List<CardInstance> listCards, List<CardInstance> exclusionCards = null, bool sortCards = true)
        {
            if (exclusionCards == null)
                exclusionCards = new List<CardInstance>();

            var returnCards = new List<CardInstance>();
            if (sortCards)
                listCards = GetCopyOfCardListSortedByRunnerPriority(gameState, listCards);

            // Look for the regular breakers first, in priority order
            var iceBreakerTypesNeeded = GetEssentialBreakerSubtypesNotInGripOrExclusions(gameState, exclusionCards);
            foreach (var card in listCards)
            {
                foreach (var type in iceBreakerTypesNeeded)
                    if (card.GetFinalSubtypes().Contains(type))
                        returnCards.Add(card);
            }

            // The override asks whether any AI-subtype icebreaker is already held in grip or
            // exclusions.
            var finalBreakerTypesNeeded = GetEssentialBreakerSubtypesNotInGripOrExclusions(gameState, exclusionCards, new List<Subtype> { Subtype.AI });
            // While regular breakers are still missing and no AI is held yet, AIs are included as well.
            if (iceBreakerTypesNeeded.Count > 0 && finalBreakerTypesNeeded.Count > 0)
            {
                // AI cards are appended after all core-type matches, so they rank below them.
                foreach (var card in listCards)
                {
                    if (card.GetFinalSubtypes().Contains(Subtype.AI))
                        returnCards.Add(card);
                }
            }

            return returnCards;
        }

        public CardInstance GetBestIcebreakerFromListNotInGripOrExclusions(CGameState gameState, List<CardInstance> listCards, List<CardInstance> exclusionCards = null, bool sortCards = true)
        {
            // Returns null when no card qualifies.
            return GetBestIcebreakersFromListNotInGripOrExclusions(gameState, listCards, exclusionCards, sortCards).FirstOrDefault();
        }

        /// <summary>
        /// Prefers the runner-known ice on the server with the highest potential in ServerList. If
        /// that list is empty, the ID no longer resolves to a server, or none of its ice is known,
        /// it falls back to all installed Corp ICE known to the runner.
        /// </summary>
        public List<CardInstance> GetRunnerPriorityKnownIceList(CGameState gameState)
        {
            // Priority one is the server with the highest potential.
            if (ServerList.Count > 0)
            {

                var serverID = ServerList.OrderByDescending(s => s.Value.Potential).First().Key;
                var server = gameState.GetServerByID(serverID);
                if (server != null)
                {
                    // Get a list of the ice cards we know about in the server
                    var knownIce = server.Ice.Where(iceCard => IsCardKnownToRunner(iceCard)).ToList();
                    if (knownIce.Count > 0)
                        return knownIce;
                }
            }
            return gameState.GetInstalledCorpCards().Where(c => c.Info.Type == CardType.ICE && IsCardKnownToRunner(c)).ToList();
        }

        /// <summary>
        /// Builds a new list grouped by the sign of GetEstimateOfRunnerCardPriority against the
        /// priority ice: positive first, then zero, then negative. The input list is only read.
        /// </summary>
        public List<CardInstance> GetCopyOfCardListSortedByRunnerPriority(CGameState gameState, List<CardInstance> cardsToSort)
        {
            var cardsByPriority = new List<List<CardInstance>>() { new List<CardInstance>(), new List<CardInstance>(), new List<CardInstance>() };

            var priorityKnownIce = GetRunnerPriorityKnownIceList(gameState);

            foreach (var card in cardsToSort)
            {
                int priority = GetEstimateOfRunnerCardPriority(gameState, card, priorityKnownIce);

                if (priority < 0)
                    cardsByPriority[2].Add(card);
                else if (priority > 0)
                    cardsByPriority[0].Insert(0, card);
                else
                    cardsByPriority[1].Add(card);
            }

            var combinedList = new List<CardInstance>();
            foreach (var priorityList in cardsByPriority)
            {
                combinedList.AddRange(priorityList);
            }

            return combinedList;
        }

        /// <summary>
        /// Returns the subroutine index list of the best BreakSubs hint result, or null when no
        /// hint answered.
        /// </summary>
        public List<int> GetBestSubBreakPrioritisation(CGameState gameState, CardInstance iceCard, List<int> subOptions)
        {
            var cardAdviceData = new BreakSubroutinesHintData(gameState, iceCard, subOptions);
            var strategyResultList = GetHintResults(cardAdviceData, For.BreakSubs);

            if (strategyResultList.Count == 0)
                return null;

            var best = strategyResultList.OrderByDescending(adviceResult => adviceResult.PrimaryScore).ThenByDescending(adviceResult => adviceResult.SecondaryScore).ThenByDescending(adviceResult => adviceResult.TertiaryScore).First();
            return best.IntList;
        }

        /// <summary>
        /// Splits ice by whether the Corp can rez it on top of a fixed burden. The burden is the
        /// server's ice install cost (unless ignored) plus the rez cost of every unrezzed ice
        /// already there; with no server it is 0. Non-ice cards are never returned.
        /// </summary>
        public static List<CardInstance> GetIceInCardsCommon(CGameState gameState, Server serverToInstallTo, bool affordable, List<CardInstance> cards, bool ignoreInstallCosts)
        {
            int bonusCost = 0;
            if (serverToInstallTo != null)
            {
                if (!ignoreInstallCosts)
                    bonusCost += gameState.GetIceInstallCost(serverToInstallTo).Credits;
                var unrezzedIce = GetUnrezzedIce(serverToInstallTo);
                bonusCost += unrezzedIce.Sum(card => gameState.GetRezCost(card).Credits);
            }

            var list = new List<CardInstance>();
            var ourCredits = gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation);
            foreach (var card in cards)
            {
                // An ice only enters either list while the burden is strictly below the Corp's
                // credits, so when the burden uses up all credits both the affordable and
                // unaffordable calls return empty.
                if (card.IsIce && bonusCost < ourCredits)
                {
                    // Take 8 credits, an install cost of 2 and 3 to rez the existing ice: the
                    // burden is 5, so ice rezzing for 3 is affordable (8 ≤ 8) and ice rezzing for
                    // 4 is not.
                    bool canAfford = (gameState.GetRezCost(card).Credits + bonusCost) <= ourCredits;
                    if (affordable == canAfford)
                    {
                        list.Add(card);
                    }
                }
            }

            return list;
        }

        public static List<CardInstance> GetAffordableIce(CGameState gameState, Server serverToInstallTo = null, List<CardInstance> cards = null, bool ignoreInstallCosts = false)
        {
            // With no list given, the cards are copied from the current HQ hand.
            if (cards == null)
            {
                cards = new List<CardInstance>();
                cards.AddRange(gameState.HQ.Hand);
            }

            return GetIceInCardsCommon(gameState, serverToInstallTo, true, cards, ignoreInstallCosts);
        }

        public static List<CardInstance> GetNotAffordableIce(CGameState gameState, Server serverToInstallTo = null, List<CardInstance> cards = null, bool ignoreInstallCosts = false)
        {
            // With no list given, the cards are copied from the current HQ hand, as for the
            // affordable case.
            if (cards == null)
            {
                cards = new List<CardInstance>();
                cards.AddRange(gameState.HQ.Hand);
            }

            return GetIceInCardsCommon(gameState, serverToInstallTo, false, cards, ignoreInstallCosts);
        }

        /// <summary>
        /// Returns the first remote, in RemoteServers order, whose root holds any card
        /// IsHighValueTarget accepts, or null when none does.
        /// </summary>
        public RemoteServer GetHighValueTargetServer(CGameState gameState)
        {
            var rs = gameState.RemoteServers;

            foreach (var server in rs)
            {
                foreach (var card in server.Root)
                {
                    if (IsHighValueTarget(gameState, card))
                        return server;
                }
            }

            return null;
        }
    }
}
