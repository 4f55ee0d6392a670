/*
 * Query methods that turn card strategy hints and game state into numbers and choices for the AI.
 * Most call GetHintResults for one For purpose on one or more hint-data objects and sum IntValue
 * or DoubleValue over the results, so a card with no matching hint adds nothing. Board-wide
 * queries build one data object per active card instance, while single-card queries consult only
 * the given card. Other methods combine hints with fallbacks, runner strategy parameters, or
 * cached state such as CorpCachedScoreTrashKillResponses and RunnerCachedCardsInHandWorthKeeping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Sums IntValue over every hint result of every data item; an empty sequence or an absence
        /// of matching hints yields 0.
        /// </summary>
        private int GetSummedIntValue(IEnumerable<CardStrategyHintData> cardStrategyHintDatas, For forPurpose)
        {
            return cardStrategyHintDatas.Sum(data => GetHintResults(data, forPurpose).Sum(hr => hr.IntValue));
        }

        public int GetAdvancementLimit(CGameState gameState, CardInstance card)
        {
            // This is the fallback handed to GetSingleIntValue. For an agenda it is the final
            // advancement cost; for any other card it is one more than the current tokens, e.g. 2
            // tokens gives 3.
            var fallback = card.Info.Type == CardType.Agenda ? card.GetFinalAdvancementCost() : card.AdvancementTokens + 1;
            return GetSingleIntValue(new CardSpecificHintData(gameState, card), For.AdvancementLimit, fallback);
        }

        public static int GetCurrentOverDraw(CGameState gameState, PlayerSide playerSide)
        {
            // The Corporation counts its HQ hand, and any other side uses
            // GripCountForRevealOrTrash. The result is negative when below the maximum, e.g. 3
            // cards against a max of 5 gives -2.
            var cardsInHand = playerSide == PlayerSide.Corporation ? gameState.HQ.Hand.Count : gameState.GripCountForRevealOrTrash;
            return cardsInHand - gameState.GetMaxHandSize(playerSide);
        }

        public int GetMaxOverDraw(CGameState gameState, PlayerSide playerSide)
        {
            // Every active card contributes its own ModifyMaxOverDraw hints to the total.
            return GetSummedIntValue(gameState.ActiveCardInstances.Select(card => new CardSpecificPlayerHintData(gameState, card, playerSide)), For.ModifyMaxOverDraw);
        }

        public int GetMaxTags(CGameState gameState)
        {
            // Each active card is asked with the Runner side; with no ModifyMaxTags hints on the
            // board the maximum is 0.
            return GetSummedIntValue(gameState.ActiveCardInstances.Select(card => new CardSpecificPlayerHintData(gameState, card, PlayerSide.Runner)), For.ModifyMaxTags);
        }

        public int GetTagsOverMax(CGameState gameState)
        {
            // Positive when tags exceed GetMaxTags, e.g. 3 tags against a max of 1 gives 2.
            return gameState.Tags - GetMaxTags(gameState);
        }

        public int GetModificationToBasicDraw(CGameState gameState, CardInstance card, PlayerSide playerSide)
        {
            // Only the given card's hints are consulted, unlike the board-wide sums above.
            return GetSummedIntValue(new[] { new CardSpecificPlayerHintData(gameState, card, playerSide) }, For.ModifyBasicDraw);
        }

        public int GetMaxHandSizeIncrease(CGameState gameState, CardInstance card)
        {
            return GetSummedIntValue(new[] { new CardSpecificHintData(gameState, card) }, For.MaxHandSize);
        }

        public int GetModificationToRunBudget(CGameState gameState, CardInstance card, Server server)
        {
            return GetSummedIntValue(new[] { new CardSpecificServerHintData(gameState, card, server) }, For.ModifyRunBudget);
        }

        public int GetModificationToRequiredExtraCreditsAtBreach(CGameState gameState, CardInstance card, Server server)
        {
            return GetSummedIntValue(new[] { new CardSpecificServerHintData(gameState, card, server) }, For.ModifyRequiredExtraCreditsAtBreach);
        }

        public int GetRequiredExtraCardsAtBreach(CGameState gameState, Server server)
        {
            // Board-wide: each active card's ModifyRequiredExtraCardsAtBreach hint for this server
            // adds to the count.
            return GetSummedIntValue(gameState.ActiveCardInstances.Select(card => new CardSpecificServerHintData(gameState, card, server)), For.ModifyRequiredExtraCardsAtBreach);
        }

        public static int GetRunTrashBudget(CGameState gameState)
        {
            return gameState.GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.TrashCorp);
        }

        public int GetCreditEconomyValue(CGameState gameState, CardInstance card)
        {
            return GetSummedIntValue(new[] { new CardSpecificHintData(gameState, card) }, For.CreditEconomyValue);
        }

        public int GetInitialHostedCreditsValue(CGameState gameState, CardInstance card)
        {
            return GetSummedIntValue(new[] { new CardSpecificHintData(gameState, card) }, For.InitialHostedCredits);
        }

        public int GetCardValueForTagRemoval(CGameState gameState, CardInstance card)
        {
            return GetSummedIntValue(new[] { new CardSpecificHintData(gameState, card) }, For.RemoveTags);
        }

        public int GetActionTagRemoval(CGameState gameState, AvailableActionModel action)
        {
            // The basic tag-removal action always counts as one tag and skips the hint lookup.
            if (action.Type == PlayerActionType.ShakeTag)
            {
                return 1;
            }
            // Only hint results whose action list contains this exact action count. The best
            // SecondaryScore is truncated to int, e.g. 1.9 becomes 1, and 0 is returned when no
            // result qualifies.
            var hintResults = GetHintResults(new AvailableActionsHintData(gameState, new List<AvailableActionModel> { action }), For.RemoveTags)
                .Where(hr => hr.AvailableActionModels != null && hr.AvailableActionModels.Contains(action))
                .ToList();
            if (hintResults.Count == 0)
            {
                return 0;
            }
            return (int)hintResults.Max(hr => hr.SecondaryScore);
        }

        public int GetMemoryUnitsCardCouldProvideIfInstalled(CGameState gameState, CardInstance card)
        {
            // An installed card adds no further memory, so only uninstalled cards are scored.
            if (card.IsInstalled())
            {
                return 0;
            }
            return GetSummedIntValue(new[] { new CardSpecificHintData(gameState, card) }, For.MemoryUnits);
        }

        public int GetModificationToEffectiveFreeMemoryForCard(CGameState gameState, CardInstance cardToInstall, List<CardInstance> cardsToIgnoreModificationFrom)
        {
            // With no card to install there is nothing to modify, so the result is 0.
            if (cardToInstall == null)
            {
                return 0;
            }
            // A null ignore list lets every active card contribute; otherwise the listed cards are
            // left out of the sum.
            return GetSummedIntValue(gameState.ActiveCardInstances
                .Where(card => cardsToIgnoreModificationFrom == null || !cardsToIgnoreModificationFrom.Contains(card))
                .Select(card => new CardSpecificHintData(gameState, card)), For.ModifyEffectiveFreeMemory);
        }

        public double GetModificationToIceProtectionValue(CGameState gameState, CardInstance iceCard, double protectionValue)
        {
            // Each active card gets the same protectionValue in its hint data. The result is the
            // sum of DoubleValue over every ModifyIceProtectionValue hint, not protectionValue
            // plus that sum.
            return gameState.ActiveCardInstances
                .Select(card => new CardSpecificDoubleHintData(gameState, card, protectionValue))
                .Sum(data => GetHintResults(data, For.ModifyIceProtectionValue).Sum(hr => hr.DoubleValue));
        }

        public double GetDefensiveUpgradeValue(CGameState gameState, CardInstance upgradeCard, Server server)
        {
            return GetHintResults(new CardSpecificServerHintData(gameState, upgradeCard, server), For.DefensiveValue).Sum(hr => hr.DoubleValue);
        }

        public double GetAbilityUseValue(CGameState gameState, CardInstance card, Server server)
        {
            return GetHintResults(new CardSpecificServerHintData(gameState, card, server), For.AbilityUseValue).Sum(hr => hr.DoubleValue);
        }

        private double GetChanceArchivesIsBackdoorTo(CGameState gameState, Server server)
        {
            // Treats each hint value as an independent probability and returns the chance that at
            // least one applies, 1 minus the product of (1 - p). Example: hints of 0.5 and 0.2
            // give 1 - 0.5 * 0.8 = 0.6. With no hints the result is 0.
            var chanceOfNoBackdoor = 1.0;
            var runnerCards = gameState.GetInstalledRunnerCards().Concat(gameState.GetGripForRevealOrTrash()).Concat(gameState.Stack).Concat(gameState.Heap);
            // Runner cards are gathered from installed cards, grip, stack and heap, then
            // deduplicated by title so several copies of one card do not compound the chance.
            foreach (var card in runnerCards.GroupBy(c => c.Info.Title).Select(g => g.First()))
            {
                foreach (var hintResult in GetHintResults(new CardSpecificServerHintData(gameState, card, server), For.BackdoorFromArchives))
                {
                    chanceOfNoBackdoor *= 1 - hintResult.DoubleValue;
                }
            }
            return 1 - chanceOfNoBackdoor;
        }

        public double GetChanceArchivesIsBackdoorToHQ(CGameState gameState)
        {
            return GetChanceArchivesIsBackdoorTo(gameState, gameState.HQ);
        }

        public double GetChanceArchivesIsBackdoorToRnD(CGameState gameState)
        {
            return GetChanceArchivesIsBackdoorTo(gameState, gameState.RnD);
        }

        public For GetPreferenceCreditOrCardEconomy(CGameState gameState, PlayerSide playerSide, int creditAmount, int cardAmount, int clickCost = 0, int cardCost = 0)
        {
            // Credits win when no cards are offered or when drawing them would not help right now.
            if (cardAmount <= 0 || !IsDrawEffectHelpfulRightNow(gameState, playerSide, cardAmount, clickCost, cardCost))
            {
                return For.Credits;
            }
            // Even when drawing helps, an offer that includes credits is taken as credits while
            // the economy is judged insufficient; otherwise cards are preferred.
            if (creditAmount > 0 && !IsSufficientEconomy(gameState, playerSide, true, creditAmount))
            {
                return For.Credits;
            }
            return For.CardEconomy;
        }

        public int GetCountAgendasInHand(CGameState gameState, List<CardInstance> ignoreCards = null)
        {
            // A null ignoreCards counts every agenda in HQ.
            return gameState.HQ.Hand.Count(c => c.Info.Type == CardType.Agenda && (ignoreCards == null || !ignoreCards.Contains(c)));
        }

        public int GetTurnCorpCardWasInstalled(CGameState gameState, CardInstance card)
        {
            // Looks in this turn's history first, then last turn's, matching by InstanceID. Only
            // if neither records the install does it fall back to the strategy state cache.
            if (gameState.TurnHistory.Any<InstallRecord>(ir => ir.InstalledCard.InstanceID == card.InstanceID))
            {
                return gameState.TurnNumber;
            }
            if (gameState.LastTurnHistory.Any<InstallRecord>(ir => ir.InstalledCard.InstanceID == card.InstanceID))
            {
                return gameState.TurnNumber - 1;
            }
            return mStrategyStateCache.GetTurnCardWasInstalled(card);
        }

        public int GetServerValue(CGameState gameState, Server server)
        {
            return GetCountHighValueTargetsInServer(gameState, server);
        }

        public double GetRoughEstimatedValueOfRunnerTrashingCorpCard(CGameState gameState, CardInstance card)
        {
            // A rough value made of printed cost, advancement tokens and hosted credits, e.g. cost
            // 3, 2 tokens and 1 credit give 6.
            return card.Info.Cost + card.AdvancementTokens + card.Credits;
        }

        public double GetIceThreatScore(CGameState gameState, CardInstance iceCard, List<CardInstance> cardsToIgnore = null)
        {
            double threatScore;
            if (IsCardKnownToRunner(iceCard))
            {
                // Known ice that is unrezzed and that the Corporation cannot pay to rez returns a
                // fixed score at once, skipping the breaker multiplier below.
                if (!iceCard.IsRezzed && !gameState.CanPayCosts(iceCard, gameState.GetRezCost(iceCard), SpendingType.Rez, PlayerSide.Corporation))
                {
                    return RunnerStrategyParameters.IceThreatScoreIfCannotBeRezzed;
                }
                threatScore = RunnerStrategyParameters.IceThreatScoreCostMultiplier * iceCard.Info.Cost;
            }
            else
            {
                // Unknown ice is scored from the Corporation's credit pool times a multiplier,
                // capped at the default score.
                threatScore = Math.Min(RunnerStrategyParameters.IceThreatScoreDefault,
                    RunnerStrategyParameters.IceThreatScoreCorpCreditMult * gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation));
            }
            // The breaker multiplier applies to both known and unknown ice whenever a compatible
            // breaker is installed, outside cardsToIgnore.
            if (IsCompatibleBreakerInstalled(gameState, iceCard, cardsToIgnore, PlayerSide.Runner))
            {
                threatScore *= RunnerStrategyParameters.IceThreatScoreMultForBreaker;
            }
            return threatScore;
        }

        public double GetIceComparisonScore(CGameState gameState, CardInstance iceCard)
        {
            // Scales the threat by one plus the cached potential of the ice's server; the fallback
            // of 0 leaves the threat unchanged.
            return GetIceThreatScore(gameState, iceCard) * (1 + GetCachedServerPotentialOrFallback(iceCard.Server, 0));
        }

        public (QuantifiedAction, int) GetExtraPotentialForRunOnServer(CGameState gameState, List<AvailableActionModel> legalOptions, Server server, AvailableActionModel initialAction = null)
        {
            // Without an initial action, a Run action is built with card ids of -1 and the
            // server's InstanceID.
            var runAction = initialAction ?? new AvailableActionModel { Type = PlayerActionType.Run, Card1Id = -1, Card2Id = -1, ServerId = server.InstanceID };
            // The baseline value is 0, so only a candidate with positive value can replace it.
            var best = new QuantifiedAction(runAction, 0, new HashSet<For>());
            var extraAccesses = 0;
            var runAccess = GetBestAdditionalRunAccess(gameState, legalOptions, server);
            // Each later candidate wins only when its value is strictly higher, so ties keep the
            // earlier one. The count of extra accesses is set only when the access option wins.
            if (runAccess != null && runAccess.Value > best.Value)
            {
                best = runAccess;
                // The access value is rounded up before counting new cards, e.g. 1.2 becomes 2.
                extraAccesses = GetCountExtraNewCardsThatWouldBeAccessed(gameState, server, (int)Math.Ceiling(runAccess.Value));
            }
            var runPotential = GetBestAdditionalRunPotential(gameState, legalOptions, server);
            if (runPotential != null && runPotential.Value > best.Value)
            {
                best = runPotential;
                // A potential or assistance option replaces the access option, so the count of
                // extra accesses is reset to 0.
                extraAccesses = 0;
            }
            var runAssistance = GetBestRunAssistance(gameState, legalOptions, server);
            if (runAssistance != null && runAssistance.Value > best.Value)
            {
                best = runAssistance;
                extraAccesses = 0;
            }
            return (best, extraAccesses);
        }

        public DecisionResponse GetBestScoreTrashKillResponseOrNull(CGameState gameState, int turnsToLookAhead = 0, AvailableActionModel cacheAction = null, Func<GameSession, DecisionResponse, bool> additionalSuccessCondition = null)
        {
            if (cacheAction != null)
            {
                // The lookup uses AvailableActionModel.AreEqual rather than dictionary key
                // equality, so an equivalent but distinct model instance still hits the cache.
                var cachedAction = CorpCachedScoreTrashKillResponses.Keys.FirstOrDefault(aam => AvailableActionModel.AreEqual(aam, cacheAction));
                if (cachedAction != null)
                {
                    return CorpCachedScoreTrashKillResponses[cachedAction];
                }
            }
            var response = GetBestScoreTrashKillResponseOrNullInternal(gameState, turnsToLookAhead, additionalSuccessCondition);
            if (cacheAction != null)
            {
                // Stored under the passed instance even when the response is null, so an equal
                // action later returns the cached null instead of searching again.
                CorpCachedScoreTrashKillResponses[cacheAction] = response;
            }
            return response;
        }

        public List<CardInstance> GetBestCardsToDiscardWorthKeepingForCosts(CGameState gameState, List<CardInstance> cardInstances, CardInstance sourceCard)
        {
            // Excludes the source card, cards cached as worth keeping, and cards useful for
            // WorthKeeping, then orders the rest cheapest first.
            return cardInstances
                .Where(c => c != sourceCard && !RunnerCachedCardsInHandWorthKeeping.Contains(c) && !IsCardUsefulFor(gameState, c, For.WorthKeeping))
                .OrderBy(c => c.Info.Cost)
                .ToList();
        }

        public List<CardInstance> GetCardWorthLetsTrashForClick(CGameState gameState, bool onlyInstalled)
        {
            // With onlyInstalled the candidates are installed cards only; otherwise the grip is
            // added.
            var candidates = onlyInstalled
                ? gameState.GetInstalledRunnerCards()
                : gameState.GetInstalledRunnerCards().Concat(gameState.GetGripForRevealOrTrash()).ToList();
            // A candidate qualifies when it is obsolete as an installed card or when a hint gives
            // the Runner a reason to trash it.
            return candidates
                .Where(c => IsInstalledCardObsolete(gameState, c) || IsGivenReasonToTrash(gameState, c, PlayerSide.Runner))
                .ToList();
        }
        private double KillPerformanceScore(CardInstance card)
        {
            return GetRoughEstimatedValueOfRunnerTrashingCorpCard(card.GameState, card);
        }

        private bool IsTopPriorityCardForRunnerTrash(CardInstance card)
        {
            return IsInstalledCardObsolete(card.GameState, card) || IsGivenReasonToTrash(card.GameState, card, PlayerSide.Runner);
        }

        private int KeepPriority(CGameState gameState, CardInstance card, PlayerSide playerSide)
        {
            // Cached keep-worthy runner cards get 2, cards useful for WorthKeeping get 1, and all
            // others get 0.
            if (playerSide == PlayerSide.Runner && RunnerCachedCardsInHandWorthKeeping.Contains(card))
            {
                return 2;
            }
            return IsCardUsefulFor(gameState, card, For.WorthKeeping) ? 1 : 0;
        }

        private int GetBestNonAgendaCardScoreToRetainInHand(CGameState gameState, CardInstance card, PlayerSide playerSide)
        {
            // An agenda returns -1, below any position the list lookup can give.
            if (card.Info.Type == CardType.Agenda)
            {
                return -1;
            }
            // The Runner uses GetGripPriorities, and the Corporation sorts HQ by KeepPriority from
            // highest to lowest.
            var retainOrder = playerSide == PlayerSide.Runner
                ? GetGripPriorities(gameState)
                : gameState.HQ.Hand.OrderByDescending(c => KeepPriority(gameState, c, playerSide)).ToList();
            var index = retainOrder.IndexOf(card);
            // The score is the card's position in that order; a card missing from the list gets
            // the list count, one past the last index.
            return index < 0 ? retainOrder.Count : index;
        }

        public double GetCurrentScoreValue(CGameState gameState, CardInstance card)
        {
            // Only agendas score, using their final agenda points; every other card scores 0.
            return card.Info.Type == CardType.Agenda ? card.GetFinalAgendaPoints() : 0;
        }

        public List<Ability> GetBreakableSubroutines(CardInstance iceCard)
        {
            var gameState = iceCard.GameState;
            // A subroutine counts as breakable when at least one installed icebreaker faces no
            // state effect that prohibits it from breaking that subroutine. With no breakers
            // installed the list is empty.
            return iceCard.GetFinalSubroutines()
                .Where(subroutine => gameState.InstalledIcebreakers().Any(icebreaker =>
                    gameState.GetStateEffects().None(stateEffect => stateEffect.ProhibitSubroutineBreak(iceCard, icebreaker, subroutine))))
                .ToList();
        }
        public static bool IsPreferredCardTarget(CGameState gameState, int cardId)
        {
            // An unknown id is never a preferred target. Agendas, Ambush cards and any card with
            // advancement tokens are.
            var card = gameState.GetInstanceFromId(cardId);
            if (card == null)
            {
                return false;
            }
            return card.Info.Type == CardType.Agenda || card.GetFinalSubtypes().Contains(Subtype.Ambush) || card.AdvancementTokens > 0;
        }
    }
}
