/*
 * Estimates for the Corporation AI how well a card or server is defended and how much a server's
 * contents are worth. It also supplies helper estimates for accesses, trash costs, memory,
 * advancement and trash targets, and orders Runner installs. GetCardProtectionValue scores single
 * ice or upgrades, and GetIceAndRootProtection adds those scores up for a server.
 * GetServerCurrentProtectionValue then subtracts a Runner determination penalty.
 * GetServerProtectionScore stores protection minus contents value in static dictionaries keyed by
 * state hash and server key, and uses the set from mComputingProtectionScore to block re-entry.
 * The Runner install helpers filter candidate actions through GetBestActions while keeping running
 * totals of memory and credits.
 */
using System.Linq;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    /// <summary>
    /// Provides quick lookups for hint state, such as card protection scores.
    /// Provides some common tools that make hint functions easier as well.
    /// </summary>
    public partial class CardStrategyHints
    {
        // Caches the raw protection score per state hash and server key.
        // Keyed by state hash so entries from previous states are implicitly invalid (new key → miss).
        // Never cleared between evaluations; ConcurrentDictionary provides thread safety.
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<ulong,
            System.Collections.Concurrent.ConcurrentDictionary<string, double>> sCorpProtectionScoresByState =
            new System.Collections.Concurrent.ConcurrentDictionary<ulong, System.Collections.Concurrent.ConcurrentDictionary<string, double>>();

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<(ulong, bool), string> sCorpServerToProtectKeyByState =
            new System.Collections.Concurrent.ConcurrentDictionary<(ulong, bool), string>();

        /// <summary>
        /// Only ice and upgrades can score above zero; every other card type returns 0. Ice earns
        /// its main score only when it is rezzed or affordable. The unrezzed and compatible-breaker
        /// factors multiply the whole running total, so they also scale the central-server and
        /// other-ice bonuses added before them.
        /// </summary>
        public double GetCardProtectionValue(CGameState gameState, CardInstance card, Server server, bool bonusForOtherIce = true, bool bonusForUnrezzed = true)
        {
            double cardProtectionScore = 0;
            if (card.IsIce)
            {
                var rezCost = gameState.GetRezCost(card);
                // Affordability compares only the Corporation's base credit pool against the
                // credit part of the rez cost. Other parts of the cost are not checked here.
                bool rezzable = gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) >= rezCost.Credits;
                if (card.IsRezzed || rezzable)
                {
                    cardProtectionScore += CorpStrategyParameters.IceProtectionValueDefault;
                    if (card.Info.Cost > CorpStrategyParameters.IceProtectionHighRezCostThreshold || card.GetFinalStrength() > CorpStrategyParameters.IceProtectionHighStrengthThreshold)
                    {
                        cardProtectionScore += CorpStrategyParameters.IceProtectionExtraForHighCostOrStrength;
                    }
                    if (server != null)
                    {
                        if (server is CentralServer)
                        {
                            cardProtectionScore += CorpStrategyParameters.IceProtectionBonusForCentral;
                        }
                        if (bonusForOtherIce)
                        {
                            // The other-ice bonus grows with the ice count minus
                            // IceProtectionBonusForOtherIceSubt. A negative base is clamped to
                            // zero because Math.Pow with a negative base and a fractional exponent
                            // returns NaN.
                            cardProtectionScore += CorpStrategyParameters.IceProtectionBonusForOtherIceMult * System.Math.Pow(System.Math.Max(0.0, server.Ice.Count - CorpStrategyParameters.IceProtectionBonusForOtherIceSubt), CorpStrategyParameters.IceProtectionBonusForOtherIceExpo);
                        }
                    }
                    if (bonusForUnrezzed && !card.IsRezzed)
                    {
                        // The unrezzed factor is applied only when the bonusForUnrezzed flag is
                        // set.
                        cardProtectionScore *= CorpStrategyParameters.IceProtectionBonusForUnrezzed;
                    }
                    // Ice that a compatible installed breaker can deal with is less protective.
                    if (IsCompatibleBreakerInstalled(gameState, card, new List<CardInstance>(), PlayerSide.Corporation))
                    {
                        cardProtectionScore *= CorpStrategyParameters.IceProtectionMultForCompatibleBreaker;
                    }
                    if (card.HostChildren.Count > 0)
                    {
                        // Hosted cards count only if none of the ice's static abilities produces a
                        // LoseAllAbilitiesState for it. Corporation-side hosted cards add
                        // protection and Runner-side ones take it away.
                        if (!card.CardRules.GetStaticAbilities().Any(s => s.StateEffectGenerator(card) is LoseAllAbilitiesState))
                        {
                            foreach (CardInstance hostedCard in card.HostChildren)
                            {
                                if (hostedCard.Info.Side == PlayerSide.Corporation)
                                {
                                    cardProtectionScore += CorpStrategyParameters.IceProtectionGainCorpHostChild;
                                }
                                else
                                {
                                    cardProtectionScore -= CorpStrategyParameters.IceProtectionLossRunnerHostChild;
                                    // The extra virus reduction applies only when a Runner hosted
                                    // card's virus counters are strictly above the threshold.
                                    if (hostedCard.VirusCounters > CorpStrategyParameters.IceProtectionVirusThreshold)
                                    {
                                        cardProtectionScore -= CorpStrategyParameters.IceProtectionVirusReduction;
                                    }
                                }
                            }
                        }
                    }
                }
                // The modification is added even when the ice is neither rezzed nor affordable; in
                // that case it receives a current score of 0. The clamp that follows keeps the
                // final ice value at zero or above.
                cardProtectionScore += GetModificationToIceProtectionValue(gameState, card, cardProtectionScore);
                if (cardProtectionScore < 0)
                {
                    cardProtectionScore = 0;
                }
            }
            else if (card.Info.Type == CardType.Upgrade)
            {
                // An upgrade adds nothing unless its defensive value is positive and it is rezzed
                // or affordable from the base credit pool.
                double defensiveScore = GetDefensiveUpgradeValue(gameState, card, server);
                if (defensiveScore > 0)
                {
                    var rezCost = gameState.GetRezCost(card);
                    bool rezzable = gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) >= rezCost.Credits;
                    if (card.IsRezzed || rezzable)
                    {
                        if (!IsCardKnownToRunner(card))
                        {
                            cardProtectionScore += defensiveScore;
                        }
                        else
                        {
                            // An upgrade the Runner already knows about contributes its defensive
                            // value scaled by UpgradeKnownDefenceMultiplier instead of the full
                            // value.
                            cardProtectionScore += CorpStrategyParameters.UpgradeKnownDefenceMultiplier * defensiveScore;
                        }
                    }
                }
            }
            return cardProtectionScore;
        }

        /// <summary>
        /// Adds GetCardProtectionValue over every ice and every root card of the server, with both
        /// bonus flags left at their default true.
        /// </summary>
        private double GetIceAndRootProtection(CGameState gameState, Server server)
        {
            double score = 0;
            foreach (var ice in server.Ice)
            {
                score += GetCardProtectionValue(gameState, ice, server);
            }
            foreach (var root in server.Root)
            {
                score += GetCardProtectionValue(gameState, root, server);
            }
            return score;
        }

        /// <summary>
        /// Returns null when no remote server scores above 0. Because the comparison is strict, a
        /// tie keeps the earlier remote in enumeration order.
        /// </summary>
        private RemoteServer GetRemoteServerWithHighestIceAndRootProtection(CGameState gameState)
        {
            RemoteServer highest = null;
            double score = 0;
            foreach (RemoteServer remote in gameState.RemoteServers)
            {
                var remoteScore = GetIceAndRootProtection(gameState, remote);
                if (remoteScore > score)
                {
                    score = remoteScore;
                    highest = remote;
                }
            }
            return highest;
        }

        /// <summary>
        /// Counts how many more HQ or R&amp;D cards the Runner would see with additionalAccess
        /// extra accesses. Archives and remote servers always return 0.
        /// </summary>
        public int GetCountExtraNewCardsThatWouldBeAccessed(CGameState gameState, Server server, int additionalAccess)
        {
            if (server is Archives || server is RemoteServer)
            {
                return 0;
            }
            // The current access limit becomes the start index for the R&D scan below. The result
            // is never negative: if a pile is smaller than the current limit, total drops below it
            // and 0 is returned.
            int currentlyAccessed = gameState.CalculateHQorRnDNonRootAccessLimit(server);
            int total = currentlyAccessed + additionalAccess;
            if (server is HQ)
            {
                if (total > gameState.HQ.Hand.Count)
                {
                    total = gameState.HQ.Hand.Count;
                }
            }
            else if (server is RnD)
            {
                if (total > gameState.RnD.Deck.Count)
                {
                    total = gameState.RnD.Deck.Count;
                }
                // Known non-agenda cards in the newly reached R&D positions are not counted as
                // new. For example, with 1 access now, 2 extra and a 10-card deck, positions 1 and
                // 2 are checked. If only position 1 holds a known non-agenda, total becomes 2 and
                // the result is 1.
                int discount = 0;
                for (int i = currentlyAccessed;i<total;i++)
                {
                    var card = gameState.RnD.Deck[i];
                    if (IsCardKnownToRunner(card) && card.Info.Type != CardType.Agenda)
                    {
                        discount++;
                    }
                }
                total = total - discount;
            }
            int extra = total - currentlyAccessed;

            if (extra > 0)
            {
                return extra;
            }
            return 0;
        }

        /// <summary>
        /// Returns the highest final credit trash cost among the cards that could be accessed, or 0
        /// when there are none.
        /// </summary>
        public int GetMaxTrashCreditCostThatCouldBeAccessed(CGameState gameState, Server server, PlayerSide estimatingPlayer)
        {
            int maxTrashCost = 0;
            foreach (var card in GetPossibleCardsThatCouldBeAccessed(gameState, server, estimatingPlayer))
            {
                var trashCost = gameState.GetFinalCardAccessTrashCosts(card).Credits;
                if (trashCost > maxTrashCost)
                {
                    maxTrashCost = trashCost;
                }
            }
            return maxTrashCost;
        }

        /// <summary>
        /// A null server gives 0. Cards in ignoreCards are skipped even when they are high-value
        /// targets.
        /// </summary>
        public int GetCountHighValueTargetsInServer(CGameState gameState, Server server, List<CardInstance> ignoreCards = null)
        {
            if (server == null)
            {
                return 0;
            }
            if (ignoreCards == null)
            {
                ignoreCards = new List<CardInstance>();
            }
            int count = 0;
            foreach (var card in server.GetCardsInServerOrRoot())
            {
                if (IsHighValueTarget(gameState, card) && !ignoreCards.Contains(card))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// HQ is passed as the server, so the count covers the cards that GetCardsInServerOrRoot
        /// returns for HQ.
        /// </summary>
        public int GetCountHighValueTargetsInHand(CGameState gameState, List<CardInstance> ignoreCards = null)
        {
            return GetCountHighValueTargetsInServer(gameState, gameState.HQ, ignoreCards);
        }

        /// <summary>
        /// A higher result means the server holds more worth defending. GetServerProtectionScore
        /// and GetScoringWindowValue subtract this value from protection.
        /// </summary>
        public double GetServerContentsValue(CGameState gameState, Server finalServer)
        {
            double contentsValue = CorpStrategyParameters.ServerContentsValueDefault;
            if (finalServer == null)
            {
                // A null server stands for a new server: it gets a negative value and skips the
                // run-potential term below.
                contentsValue = -CorpStrategyParameters.ServerContentsValueReductionNewServer;
            }
            else if (finalServer is Archives)
            {
                contentsValue -= CorpStrategyParameters.ArchivesContentValueReduction;
            }
            else if (finalServer is HQ)
            {
                // Each card in HQ lowers the value by HandCountValueMultiplier, and each
                // high-value target in hand raises it by HandHVTValueMultiplier.
                contentsValue -= (CorpStrategyParameters.HandCountValueMultiplier * gameState.HQ.Hand.Count - CorpStrategyParameters.HandHVTValueMultiplier * GetCountHighValueTargetsInHand(gameState));
            }
            else if (finalServer is RnD)
            {
                double totalDeck = gameState.RnD.Deck.Count;
                double agendaCount = gameState.RnD.Deck.Count(c => c.Info.Type == CardType.Agenda);
                double nonAgenda = totalDeck - agendaCount;
                // When R&D holds fewer than one non-agenda card, including an empty deck, a fixed
                // value is used so the density ratio below never divides by zero.
                if (nonAgenda < 1)
                {
                    contentsValue += CorpStrategyParameters.ServerContentsValueRnDNonAgenda;
                }
                else
                {
                    // The exponential term shrinks as agenda density rises, so the value climbs
                    // toward ServerContentsValueRnDDensityAdd. For example, 5 agendas in a 30-card
                    // deck give a ratio of 5/25 = 0.2.
                    contentsValue += -CorpStrategyParameters.ServerContentsValueRnDDensityMult * System.Math.Exp(-CorpStrategyParameters.ServerContentsValueRndAgendaMult * (agendaCount / nonAgenda)) + CorpStrategyParameters.ServerContentsValueRnDDensityAdd;
                }
            }
            else if (IsObsoleteBluffInstalledInServer(gameState, finalServer))
            {
                contentsValue -= CorpStrategyParameters.ObsoleteBluffValueReduction;
            }
            // Every paid ability of every installed Runner card is turned into an Activate action.
            // This lets GetExtraPotentialForRunOnServer judge what the Runner could add to a run.
            var runnerActions = new List<AvailableActionModel>();
            foreach (var card in gameState.GetInstalledRunnerCards())
            {
                foreach (var ability in card.GetFinalPaidAbilities())
                {
                    runnerActions.Add(new AvailableActionModel()
                    {
                        Type = PlayerActionType.Activate,
                        Card1Id = card.InstanceID,
                        AbilityId = ability.AbilityId
                    });
                }
            }
            if (finalServer != null)
            {
                contentsValue += CorpStrategyParameters.ProtectionRequiredPerPotential * GetExtraPotentialForRunOnServer(gameState, runnerActions, finalServer).Item1.Value;
            }
            return contentsValue;
        }

        /// <summary>
        /// A null server gets only ServerProtectionDefault. Otherwise the ice and root protection
        /// is added and then reduced by how determined the Runner has been against this server.
        /// </summary>
        public double GetServerCurrentProtectionValue(CGameState gameState, Server initialServer)
        {
            double protectionValue = CorpStrategyParameters.ServerProtectionDefault;
            if (initialServer != null)
            {
                protectionValue += GetIceAndRootProtection(gameState, initialServer);
                double determination = CorpStrategyParameters.RunnerDeterminationDefault;
                if (initialServer.Ice.Count > 0)
                {
                    // For iced servers, determination is the count of ice passed on this server
                    // divided by the number of ice. Servers without ice use the count of
                    // successful runs instead.
                    determination = mStrategyStateCache.GetCountIcePassedProtectingServer(initialServer) / initialServer.Ice.Count;
                }
                else
                {
                    determination = mStrategyStateCache.GetSuccessfulRunsWithInitialServer(initialServer);
                }
                // A penalty is taken off only for positive determination. The penalty is
                // RunnerDeterminationMult times determination raised to RunnerDeterminationExpo.
                if (determination > 0)
                {
                    protectionValue -= CorpStrategyParameters.RunnerDeterminationMult * System.Math.Pow(System.Math.Max(0.0, determination), CorpStrategyParameters.RunnerDeterminationExpo);
                }
            }
            return protectionValue;
        }

        /// <summary>
        /// Memory held by installed programs judged obsolete counts as free. The card-specific
        /// modification is added on top, so the result can exceed GetTotalFreeMemory.
        /// </summary>
        public int GetAvailableMemory(CGameState gameState, CardInstance cardToInstall = null, List<CardInstance> cardsToIgnoreModificationFrom = null)
        {
            if (cardsToIgnoreModificationFrom == null)
            {
                cardsToIgnoreModificationFrom = new List<CardInstance>();
            }
            int memoryFromObsolete = 0;
            foreach (var cardInstance in gameState.InstalledPrograms())
            {
                if (IsInstalledCardObsolete(gameState, cardInstance))
                {
                    memoryFromObsolete += cardInstance.GetFinalMemoryCost();
                }
            }
            int modificationToEffectiveFreeMemory = GetModificationToEffectiveFreeMemoryForCard(gameState, cardToInstall, cardsToIgnoreModificationFrom);
            
            return gameState.GetTotalFreeMemory() + memoryFromObsolete + modificationToEffectiveFreeMemory;
        }

        /// <summary>
        /// Converts a cost into a small weighted score. For example, 2 credits plus 1 click give
        /// 0.013 + 0.008 = 0.021, and TrashThis adds another 0.01.
        /// </summary>
        public static double GetCostsAsDouble(Costs src)
        {
            return (src.TrashThis ? 0.01 : 0) + 0.0065 * src.Credits + 0.008 * src.Clicks + 0.004 * src.PowerCounters + .003 * src.VirusCounters;
        }

        /// <summary>
        /// Only the first ice in the list that cardForPriority is compatible with decides the
        /// result. It returns 1 if no compatible breaker for that ice is installed yet, -1 if one
        /// is, and 0 if the card fits none of the listed ice.
        /// </summary>
        public int GetEstimateOfRunnerCardPriority(CGameState gameState, CardInstance cardForPriority, List<CardInstance> priorityKnownIceList)
        {
            foreach (var priorityKnown in priorityKnownIceList)
            {
                if (IsCompatibleBreakerForIce(gameState, cardForPriority, priorityKnown, PlayerSide.Runner))
                {
                    if (!IsCompatibleBreakerInstalled(gameState, priorityKnown, null, PlayerSide.Runner))
                    {
                        return 1;
                    }
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Asks the ModifyCreditSourcePriority hint for a single integer, with 0 as the default.
        /// </summary>
        public int GetModificationToCreditSourcePriority(CGameState gameState, CardInstance modifyingCard, CardInstance sourceCard)
        {
            var td = new TargetCardHintData(gameState, modifyingCard, sourceCard);
            return GetSingleIntValue(td, For.ModifyCreditSourcePriority, 0);
        }

        /// <summary>
        /// Only remote servers are counted; HQ, R&amp;D and Archives are left out.
        /// </summary>
        public int GetCountHighValueTargetsInstalledAllServers(CGameState gameState)
        {
            int count = 0;
            foreach (var server in gameState.RemoteServers)
            {
                count += GetCountHighValueTargetsInServer(gameState, server, null);
            }
            return count;
        }

        // Memoised wrapper around GetServerCurrentProtectionValue - GetServerContentsValue.
        // The raw score is cached in a shared ConcurrentDictionary keyed by (state hash, server key).
        // Entries from a different state have a different hash and so are never returned.
        public double GetServerProtectionScore(CGameState gameState, Server server, double fallback = 0.0)
        {
            // The state hash is the outer cache key, so scores computed for any other state are
            // never looked up here.
            var stateHash = GetProtectionStateHash(gameState);
            string key = GetServerKey(gameState, server);
            var stateCache = sCorpProtectionScoresByState.GetOrAdd(stateHash, _ => new System.Collections.Concurrent.ConcurrentDictionary<string, double>());
            if (stateCache.TryGetValue(key, out double cached))
            {
                return cached;
            }
            // Cache miss — guard against recursive self-calls on the same (state, server) key.
            var computingKey = (stateHash, key);
            var computingSet = mComputingProtectionScore.Value;
            // A re-entrant call for the same state and server returns the caller's fallback. That
            // fallback is not cached, so a later call made outside the recursion still computes
            // the real score.
            if (!computingSet.Add(computingKey))
            {
                return fallback;
            }
            try
            {
                double raw = GetServerCurrentProtectionValue(gameState, server) - GetServerContentsValue(gameState, server);
                stateCache[key] = raw;
                return raw;
            }
            finally
            {
                // The key is removed in finally, so an exception thrown during computation does
                // not leave later calls stuck returning the fallback.
                computingSet.Remove(computingKey);
            }
        }

        /// <summary>
        /// Returns the smallest of the Corporation's base credits, the available clicks and the
        /// limit. For example, 5 credits, 3 clicks and limit -1 give min(5, 3, 20) = 3.
        /// </summary>
        public static int GetPotentialAdvancement(CGameState gameState, CardInstance card, List<CardInstance> fastAdvanceCards = null, int limit = -1, bool thisTurn = true, int assumeClicks = -1)
        {
            if (fastAdvanceCards == null)
            {
                fastAdvanceCards = gameState.HQ.Hand.ToList();
            }
            int magicNumberFailsafe = 20; // Invariably there is a better limit to use, either remaining clicks + 1, card advancement limit or remaining rounds, but a magic number protects against lost cards.
            int clicks = magicNumberFailsafe;
            if (limit == -1)
            {
                limit = magicNumberFailsafe;
            }
            // When thisTurn is false, the click bound stays at the failsafe of 20. When no card is
            // given, one click fewer is allowed, and a non-negative assumeClicks replaces the
            // click count.
            if (thisTurn)
            {
                clicks = gameState.GetRemainingClicks(PlayerSide.Corporation);
                if (card == null)
                {
                    clicks -= 1;
                }
                if (assumeClicks > -1)
                {
                    clicks = assumeClicks;
                }
            }
            return System.Math.Min(System.Math.Min(gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation), clicks), limit);
        }

        /// <summary>
        /// Counts the last ranked actions that would take a card out of hand. These are installs
        /// for the given side, plus events or operations not useful for economy.
        /// </summary>
        private int GetCountCardsLikelyToBeRemovedFromHandThisTurn(CGameState gameState, PlayerSide playerSide)
        {
            int remainingClicks = gameState.GetRemainingClicks(playerSide);
            if (remainingClicks < 1)
            {
                return 0;
            }
            List<AvailableActionModel> sourceActions;
            if (playerSide == PlayerSide.Corporation)
            {
                sourceActions = CorpLastRankedActionModels.Select(lra => lra.Item1).ToList();
            }
            else
            {
                sourceActions = RunnerLastRankedActionModels;
            }
            PlayerActionType relevantAction = playerSide == PlayerSide.Corporation ? PlayerActionType.InstallCorp : PlayerActionType.InstallRunner;
            int discount = 0;
            foreach (var action in sourceActions)
            {
                var card = gameState.GetInstanceFromId(action.Card1Id);
                if (card != null)
                {
                    if (action.Type == relevantAction ||
                    (action.Type == PlayerActionType.PlayEventOrOp &&
                    !IsCardUsefulFor(gameState, card, For.CardEconomy)))
                    {
                        discount++;
                    }
                }
                // The count stops once it reaches the player's remaining clicks, so the result
                // never exceeds them.
                if (discount >= remainingClicks)
                {
                    break;
                }
            }
            return discount;
        }

        public int GetAdvancementStillRequired(CGameState gameState, CardInstance card)
        {
            // Goes negative when a card holds more advancement tokens than its limit.
            return GetAdvancementLimit(gameState, card) - card.AdvancementTokens;
        }

        // Flat lookup of log10(1..101) so the hot path of CreditValue is a single array read.
        private static readonly double[] CreditValueTable = BuildCreditValueTable();

        /// <summary>
        /// Index i holds log10(i + 1), so CreditValue(0) is 0 and CreditValue(9) is log10(10) = 1.
        /// </summary>
        private static double[] BuildCreditValueTable()
        {
            var table = new double[101];
            for (int i = 0; i <= 100; i++)
            {
                table[i] = System.Math.Log10(i + 1);
            }
            return table;
        }

        public static double CreditValue(int value)
        {
            if (value < 0 || value > 100)
            {
                // Out of table range.
                return System.Math.Log10(value);
            }
            // Values from 0 through 100 read the table directly, giving log10(value + 1).
            return CreditValueTable[value];
        }

        /// <summary>
        /// A higher result suggests a better time to score from the given server. It combines the
        /// server's margin, HQ's margin, Corporation clicks and the credit ratio.
        /// </summary>
        public double GetScoringWindowValue(CGameState gameState, Server server)
        {
            double serverValue = GetServerCurrentProtectionValue(gameState, server) - GetServerContentsValue(gameState, server);
            double prospectiveHQProtection = GetServerCurrentProtectionValue(gameState, gameState.HQ);
            double archivesCurrentProtection = GetServerCurrentProtectionValue(gameState, gameState.Archives);
            double chanceArchivesIsBackdoorToHQ = GetChanceArchivesIsBackdoorToHQ(gameState);
            // If Archives is weaker than the backdoor chance times HQ protection, Archives
            // protection is used as HQ's effective protection. For example, HQ at 4, Archives at 1
            // and a chance of 0.5 give 1 < 2, so HQ counts as 1.
            if (archivesCurrentProtection < chanceArchivesIsBackdoorToHQ * prospectiveHQProtection)
            {
                prospectiveHQProtection = archivesCurrentProtection;
            }
            double hqValue = prospectiveHQProtection - GetServerContentsValue(gameState, gameState.HQ);
            double cardDraw = gameState.GetRemainingClicks(PlayerSide.Corporation);
            TimingEngine timingEngine = gameState.HACK_GetTimingEngine();
            // During the Runner's turn, past its start-of-turn windows, a Runner with no clicks
            // left fixes cardDraw at 3. This applies when no run is under way or the current run
            // targets another server.
            if (GetPlayerTurn(gameState) == PlayerSide.Runner && timingEngine.GetTurnState() != TurnState.RunnerPreTurnBeginsWindow && timingEngine.GetTurnState() != TurnState.RunnerTurnInitialize && timingEngine.GetTurnState() != TurnState.RunnerTurnBegins)
            {
                if (gameState.GetRemainingClicks(PlayerSide.Runner) < 1 && (timingEngine.GetRunState() == RunState.None || gameState.CurrentServer != server))
                {
                    cardDraw = 3; // Runner has no clicks left, but the Corp still needs a buffer for money/advancements.
                }
            }
            double cardDrawValue = 0.3 * cardDraw;
            // Adding 1 to the Runner's credits avoids division by zero. For example, 8 Corporation
            // credits against 3 Runner credits give 2.
            double moneyAdvantage = (gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) / (gameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner) + 1.0));
            return serverValue - hqValue + cardDrawValue + moneyAdvantage - 1;
        }

        /// <summary>
        /// Counts installed Runner cards with no CannotTrashState that match the type and subtype
        /// filters. A null filter matches any card. The count is capped at maxToTrash, so the
        /// default returns only 0 or 1.
        /// </summary>
        public static int GetTrashTargetCount(CGameState gameState, int maxToTrash = 1, List<CardType> cardTypes = null, List<Subtype> subTypes = null)
        {
            int count = 0;
            foreach (var runnerCard in gameState.GetInstalledRunnerCards())
            {
                if (runnerCard != null)
                {
                    if (!runnerCard.StateEffects.Any(s => s is CannotTrashState))
                    {
                        bool cardTypeMatch = cardTypes == null || cardTypes.Contains(runnerCard.Info.Type);
                        bool subtypeMatch = subTypes == null || subTypes.Intersect(runnerCard.GetFinalSubtypes()).Count() > 0;
                        if (cardTypeMatch && subtypeMatch)
                        {
                            count++; 
                        }                        
                    }
                }
            }
            return System.Math.Min(maxToTrash, count);
        }

        /// <summary>
        /// Cards worth keeping come first in their given order. They are followed by the remaining
        /// playable or installable grip cards, with no duplicates.
        /// </summary>
        public List<CardInstance> GetGripPriorities(CGameState gameState, List<CardInstance> cardsInHandWorthKeeping = null)
        {
            if (cardsInHandWorthKeeping == null)
            {
                cardsInHandWorthKeeping = RunnerCachedCardsInHandWorthKeeping;
            }
            var gripPriorities = new List<CardInstance>();
            if (cardsInHandWorthKeeping.Count > 0)
            {
                gripPriorities.AddRange(cardsInHandWorthKeeping);
            }
            gripPriorities.AddRange(gameState.GetGripForPlayOrInstall().Where(c => !gripPriorities.Contains(c)));
            return gripPriorities;
        }

        /// <summary>
        /// Note this method mutates what gets returned from 'actions' and may not work with filtering that happens in later steps.
        /// Note this will always return 1 action even if it is pass priority, as this is useful for end of turn handling.
        /// </summary>
        /// <param name="gameState"></param>
        /// <param name="actions"></param>
        /// <param name="cardPrioritiesDescending"></param>
        /// <returns></returns>
        public List<AvailableActionModel> GetBestRunnerInstallsAndOrPassPriority(CGameState gameState, 
            List<AvailableActionModel> actions, 
            List<CardInstance> cardPrioritiesDescending, 
            int limitCards = int.MaxValue, 
            int limitCredits = int.MaxValue, 
            int extraCostPerCard = 0)
        {
            var result = new List<AvailableActionModel>();

            // When damage is expected on the current server, Runner install actions for cards
            // still in the grip are filtered out. A card's other action types pass unfiltered.
            bool mightTakeDamage = GetCachedRunDamageOrFallback(gameState.CurrentServer, 0) > 0;
            int runningCredits = 0;
            int runningMem = 0;
            int availableMem = GetAvailableMemory(gameState);
            var nonInstallableCards = new List<CardInstance>();
            var installActions = actions.Where(aam => aam.Type == PlayerActionType.InstallCorp || aam.Type == PlayerActionType.InstallRunner).ToList();
            // The priority list is copied and consumed front-first, so the caller's list is not
            // changed. Cards can be put back at the front when freed memory lets them fit.
            var cardPrioritiesClone = new List<CardInstance>(cardPrioritiesDescending);
            while (cardPrioritiesClone.Count > 0)
            {
                var cardPriority = cardPrioritiesClone[0];
                cardPrioritiesClone.RemoveAt(0);
                var matchingActions = actions.Where(aam => 
                    aam.Card1Id == cardPriority.InstanceID && 
                    (aam.Type != PlayerActionType.InstallRunner || 
                    ((!mightTakeDamage || cardPriority.Zone != CardInstanceZoneType.Grip) && 
                    IsBasicWastefulInstallCheckPassed(gameState, cardPriority, installActions, aam))))
                    .ToList();
                // A card with no action left after exclusion is dropped and is not retried later.
                var action = GetBestActions(gameState, matchingActions).FirstOrDefault();
                if (action != default)
                {
                    int memCost = cardPriority.GetFinalMemoryCost();
                    // The fit check uses every card's memory cost, but only programs add to the
                    // running memory total.
                    if (runningMem + memCost <= availableMem)
                    {
                        if (cardPriority.Info.Type == CardType.Program)
                        {
                            runningMem += memCost;
                        }

                        // Memory the card would provide once installed is claimed here, AFTER adding this action's memCost,
                        // so any nonInstallableCards that couldn't fit yet are retried once the current action lands.
                        int memoryProvidedIfInstalled = GetMemoryUnitsCardCouldProvideIfInstalled(gameState, cardPriority);
                        // Memory the card would provide makes room for later cards, so any cards
                        // deferred for lack of memory go back to the front of the queue.
                        runningMem -= memoryProvidedIfInstalled; // memoryProvidedIfInstalled is a getter so will always be zero once installed
                        if (memoryProvidedIfInstalled > 0)
                        {
                            cardPrioritiesClone.InsertRange(0, nonInstallableCards);
                            nonInstallableCards.Clear();
                        }

                        // Each card's cost includes extraCostPerCard and is floored at 0. Credits
                        // accumulate even when the action is not added.
                        runningCredits += System.Math.Max(gameState.GetModifiedBaseCreditCostForCard(cardPriority) + extraCostPerCard, 0);
                        if (runningCredits <= limitCredits)
                        {
                            result.Add(action);
                        }
                        // Reaching limitCards or limitCredits returns at once, without appending
                        // pass priority. For example, with limitCredits 5 and costs of 3 then 4,
                        // the running total reaches 7. The second action is not added, and only
                        // the first is returned.
                        if (result.Count == limitCards || runningCredits >= limitCredits)
                        {
                            return result;
                        }
                    }
                    else
                    {
                        nonInstallableCards.Add(cardPriority);
                    }
                }
            }

            // Pass priority actions are appended only when every queued card has been handled
            // without hitting a limit.
            result.AddRange(actions.Where(aam => aam.Type == PlayerActionType.PassPriority));

            return result;
        }

        public AvailableActionModel GetBestRunnerInstallOrPassPriority(CGameState gameState, List<AvailableActionModel> actions, List<CardInstance> cardPrioritiesDescending, bool allowNull = false)
        {
            // Calls the list version with a limit of one card and no credit limit, then takes the
            // first result.
            var bestActions = GetBestRunnerInstallsAndOrPassPriority(gameState, actions, cardPrioritiesDescending, limitCards: 1, limitCredits: int.MaxValue);
            if (bestActions.Count < 1)
            {
                // With allowNull false, an empty result is logged and the first input action is
                // returned instead.
                if (!allowNull)
                {
                    Utilities.Log(string.Format("WARNING: GetBestRunnerInstallsAndOrPassPriority returned no results from an input of {0} actions and {1} card priorities. Returning first action from list.", actions.Count, cardPrioritiesDescending.Count));
                    return actions[0];
                }
                return null;
            }
            return bestActions[0];
        }

        public List<CardInstance> GetBestRunnerProgramsToRecur(CGameState gameState, List<CardInstance> options, RankedInstallFlags rankedInstallFlags)
        {
            var priorities = new List<CardInstance>();
            // Essential breaker subtypes that are not already covered by installed or grip cards
            // decide which options come first.
            var desiredSubtypes = GetEssentialBreakerSubtypesNotInList(gameState.GetInstalledRunnerCards().Concat(gameState.GetGripForPlayOrInstall()).ToList(), null);
            priorities.AddRange(GetBestIcebreakersFromListNotInGripOrExclusions(gameState, options.Where(c => c.GetFinalSubtypes().Any(st => desiredSubtypes.Contains(st))).ToList(), gameState.GetInstalledRunnerCards(), true));
            // Only when PriorityOnly is set are the remaining options added: other breakers first,
            // then the rest. The rest are ordered by copies of the same title in the heap minus
            // copies in the stack, highest first.
            if (rankedInstallFlags.PriorityOnly)
            {
                priorities.AddRange(GetBestIcebreakersFromListNotInGripOrExclusions(gameState, options.Where(c => !priorities.Contains(c)).ToList(), gameState.GetInstalledRunnerCards(), false));
                priorities.AddRange(options.Where(c => !priorities.Contains(c)).OrderByDescending(c => gameState.Heap.Count(heapc => heapc.Info.Title == c.Info.Title) - gameState.Stack.Count(stackc => stackc.Info.Title == c.Info.Title)));
            }
            return priorities;
        }

        public List<AvailableActionModel> GetBestActions(CGameState gameState, List<AvailableActionModel> relevantActions)
        {
            // Removes every action that appears in any Exclude hint result and keeps the rest in
            // their original order.
            var hintData = new AvailableActionsHintData(gameState, relevantActions);
            var exclusionList = GetHintResults(hintData, For.Exclude);
            return relevantActions.Where(shr => !exclusionList.Exists(ehr => ehr.AvailableActionModels.Contains(shr))).ToList();
        }
    }
}
