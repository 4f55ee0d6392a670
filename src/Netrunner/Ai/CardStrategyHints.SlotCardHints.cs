/*
 * Card-specific hint callbacks for the corporation AI. Each one turns a hint-data object into a
 * single decision: a guessed card type, a list of chosen cards, trigger-or-pass, a simple option
 * index, an install action or a server value. Most of them hand the real ranking to shared helpers
 * of the partial class, such as GetBestCardToAdvance, GetBestTrashChoices,
 * GetRankedCorpInstallOptions and GetBestCostPaymentChoices. They also read shared state that is
 * set outside these methods: the AreNewTreesAllowed flag and the CorpLastRankedActionModels list.
 * InstallFakeOutAgenda first ranks free installs on a copied state with the candidates face up,
 * then falls back to a score/trash/kill search. Its null-allowing wrapper lets a trigger treat
 * "nothing found" as a reason to pass.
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
        // Hint methods for cards

        #region Mumbad City Hall

        CardType Slot_MumbadCityHall_Agenda_1_CustomData_2(AbilityHintData data)
        {
            // With no grip cards available to reveal there is nothing to inspect, so no type is
            // guessed.
            if (data.GameState.GripCountForRevealOrTrash <= 0)
            {
                return CardType.None;
            }
            // Takes the most probable type for the first grip card from the corp knowledge stream.
            // OrderByDescending is stable, so ties go to the first such entry. Example: {Event
            // 0.6, Program 0.3} yields Event.
            return mCorpAiKnowledgeStream.GetCardTypeProbabilities(data.GameState.GetGripForRevealOrTrash()[0]).OrderByDescending(kvp => kvp.Value).First().Key;
        }

        /// <summary>
        /// The side of the first offered card alone decides the mode, so a mixed list is handled as
        /// if every card were on that first card's side.
        /// </summary>
        List<CardInstance> Slot_MumbadCityHall_Agenda_2_CustomData_3(CardChoiceForAbilityHintData data)
        {
            // An empty offer returns an empty choice, which keeps the [0] index below from
            // throwing.
            if (data.CardInstances.Count < 1)
            {
                return new();
            }
            if (data.CardInstances[0].Info.Side == PlayerSide.Corporation)
            {
                // Corporation cards: returns exactly one card, the best one to advance among those
                // offered.
                return new() { GetBestCardToAdvance(
                    data.GameState, data.CardInstances,
                    true, false, null
                ) };
            }
            // Runner cards: the first count is 2 capped at the number offered, and the second is
            // 2. With one card offered, the call passes 1 and 2.
            return GetBestTrashChoices(
                data.GameState, data.CardInstances, PlayerSide.Corporation,
                Math.Min(data.CardInstances.Count, 2), 2, ChooseCardsRequestReason.None
            );
        }

        PlayerActionType Slot_MumbadCityHall_TriggeredAbility_1_CustomData_4(CardSpecificAvailableActionsHintData data)
        {
            // Fires only if drawing one corporation card, at no click and no card cost, passes
            // IsDrawEffectHelpfulRightNow.
            return IsDrawEffectHelpfulRightNow(data.GameState, PlayerSide.Corporation, 1, 0, 0)
                       ? PlayerActionType.SelectTrigger
                       : PlayerActionType.PassPriority;
        }

        PlayerActionType Slot_MumbadCityHall_TriggeredAbility_2_CustomData_5(CardSpecificAvailableActionsHintData data)
        {
            // Searches the whole R&D deck in null-allowed mode, keyed by this card's instance id.
            // The trigger is taken only when some card is worth installing.
            CardInstance? fake = InstallFakeOutAgendaOrNull(data.GameState, data.GameState.RnD.Deck.ToList(), data.ThisCard.InstanceID);
            return fake != null ? PlayerActionType.SelectTrigger : PlayerActionType.PassPriority;
        }

        List<CardInstance> Slot_MumbadCityHall_TriggeredAbility_2_CustomData_6(CardChoiceForAbilityHintData data)
        {
            // When new trees are not allowed, the install search is skipped. Instead one card per
            // distinct operation title is returned, the first card with each title. Non-operations
            // are dropped, so the list may be empty.
            if (!AreNewTreesAllowed)
            {
                List<CardInstance> toReturn = new();
                foreach (string distinctOperationTitle in data.CardInstances.Where(c => c.Info.Type == CardType.Operation).Select(c => c.Info.Title).Distinct().ToList())
                {
                    toReturn.Add(data.CardInstances.First(c => c.Info.Title == distinctOperationTitle));
                }
                return toReturn;
            }
            // Non-null mode, so an empty search result still returns the first offered card. The
            // cache key is the ability's source card id.
            return new() { InstallFakeOutAgenda(data.GameState, data.CardInstances, data.AbilityInvocationData.SourceCard.InstanceID) };
        }

        #endregion

        #region Mumbad Virtual Tour

        AvailableActionModel? Slot_MumbadVirtualTour_TriggeredAbility_1_CustomData_7(AvailableActionsHintData data)
        {
            // The filter keeps PassPriority, so the picker can still pass when no install
            // survives.
            List<AvailableActionModel> filteredAAMs = GetAAMsFilteredForExpensiveIceInstalls(data.GameState, data.AvailableActionModels);
            return GetBestInstallCorpFromSetAsideOrPassPriority(data.GameState, filteredAAMs, true);
        }

        /// <summary>
        /// Preserves input order. Every PassPriority action is kept. Any non-install, and any
        /// install whose server id is not in gameState.Servers, is dropped. Ice installs are
        /// dropped unless the target server already holds at least two ice. Example: server A with
        /// one ice and server B with two: an ice install on A is removed, an ice install on B is
        /// kept, and an asset install on A is kept.
        /// </summary>
        internal static List<AvailableActionModel> GetAAMsFilteredForExpensiveIceInstalls(CGameState gameState, List<AvailableActionModel> aams)
        {
            List<AvailableActionModel> toReturn = new();

            // Count > 1 means a server with exactly one ice does not qualify.
            List<int> serversWithNonEmptyIceStacks = gameState.Servers.Where(s => s.Ice.Count > 1).Select(s => s.InstanceID).ToList();

            // Holds every id in gameState.Servers; install targets outside this list are filtered
            // out.
            List<int> serversOtherThanRDHQ = gameState.Servers.Select(s => s.InstanceID).ToList();

            foreach (AvailableActionModel aam in aams)
            {
                if (aam.Type == PlayerActionType.PassPriority)
                {
                    toReturn.Add(aam);
                    continue;
                }
                if (aam.Type != PlayerActionType.InstallCorp || !serversOtherThanRDHQ.Contains(aam.ServerId))
                {
                    continue;
                }
                // The result of GetInstanceFromId is dereferenced directly, so Card1Id must
                // resolve to a card in gameState.
                if (gameState.GetInstanceFromId(aam.Card1Id).Info.Type == CardType.ICE && !serversWithNonEmptyIceStacks.Contains(aam.ServerId))
                {
                    continue;
                }
                toReturn.Add(aam);
            }
            return toReturn;
        }

        /// <summary>
        /// Tries three ways to pick a card, in order. First, it ranks free installs of the offered
        /// cards on a face-up copy and returns the best R&amp;D install. Second, it asks
        /// GetBestScoreTrashKillResponseOrNull, keyed by cacheID, for a line whose simulated turn
        /// plays extra events or operations. Third, it returns null when allowNull is set, else
        /// options[0], which throws on an empty list.
        /// </summary>
        CardInstance? InstallFakeOutAgenda(CGameState gameState, List<CardInstance> options, int cacheID, bool allowNull = false)
        {
            // Builds one proposal per distinct title from the first card with that title.
            // IgnoreAllCosts stops affordability from pruning candidates at this stage.
            List<AvailableAction> actionLooksNice = options.Select(c => c.Info.Title).Distinct().ToList().Select(it =>
                new AvailableAction() { Type = PlayerActionType.InstallCorp, Card1 = options.First(c => c.Info.Title == it), IgnoreAllCosts = true }
            ).ToList();
            List<AvailableActionModel> actions = new();
            foreach (AvailableAction proposedAction in actionLooksNice)
            {
                // A single proposal can expand into several concrete models, for example one per
                // legal server, or into none.
                actions.AddRange(LegalActions.ProcessProposedAction(PlayerSide.Corporation, proposedAction, gameState));
            }
            // Keep only installs, and ice installs only on servers that already have more than one ice.
            actions = GetAAMsFilteredForExpensiveIceInstalls(gameState, actions);

            // Cards are turned face up only on a session copy, so the ranker can see them without
            // the real state changing.
            CGameState faceUpCopy = gameState.HACK_GetGameSession().CreateCopy().GameState;
            foreach (AvailableActionModel actionModel in actions)
            {
                // The ?. tolerates ids that do not resolve in the copy.
                faceUpCopy.GetInstanceFromId(actionModel.Card1Id)?.SetCardState(CardState.FaceUp);
            }
            AvailableActionModel? bestInstall = GetBestInstallCorpFromZoneOrNull(faceUpCopy, actions, CardInstanceZoneType.RnD, true);
            if (bestInstall != null)
            {
                // Maps back by id, because the copy's instances are separate objects from the real
                // state's.
                return gameState.GetInstanceFromId(bestInstall.Card1Id);
            }

            CGameState realOrCopy = gameState;
            // If the pending request offers a trigger whose card title matches the fixed string,
            // the search runs on a copy where that trigger is already chosen. The real session is
            // not advanced.
            if (gameState.HACK_GetGameSession().GetCurrentRequest() is AvailableActionsRequest request && request.Actions.Any(aam => aam.Type == PlayerActionType.SelectTrigger && gameState.GetInstanceFromId(aam.Card1Id).Info.Title == "Off the Books"))
            {
                realOrCopy = gameState.HACK_GetGameSession().CreateCopy().GameState;
                realOrCopy.HACK_GetGameSession().SubmitResponse(new AvailableActionsResponse()
                {
                    ChosenAction = request.Actions.First(
                        aam => aam.Type == PlayerActionType.SelectTrigger && gameState.GetInstanceFromId(aam.Card1Id).Info.Title == "Off the Books"
                    )
                }, true);
            }

            // Checks plethora of edge cases: current hand versus starting hand.
            Dictionary<string, int> originalCountsInHand = new();
            // Counts HQ copies per distinct option title. TryAdd keeps the first count, so
            // duplicate titles in options are harmless.
            options.ForEach(opt => originalCountsInHand.TryAdd(opt.Info.Title, gameState.HQ.Hand.Count(hqc => hqc.Info.Title == opt.Info.Title)));


            // A simulated line is accepted if any recorded event/op title is absent from the
            // options, or was played more times than the HQ copies counted above. Example: 2
            // copies in hand and 3 plays in the turn history gives 2 < 3, so the line is accepted.
            ChooseCardsResponse? response = GetBestScoreTrashKillResponseOrNull(
                realOrCopy, 2, new AvailableActionModel() { Card1Id = cacheID },
                (session, decision) => session.GameState.TurnHistory.Any<EventOpRecord>(
                    eor => !originalCountsInHand.ContainsKey(eor.EventOpCardInfo.Title) || originalCountsInHand[eor.EventOpCardInfo.Title] < session.GameState.TurnHistory.CountWhere<EventOpRecord>(ceor => ceor.EventOpCardInfo.Title == eor.EventOpCardInfo.Title)
                )
            ) as ChooseCardsResponse;
            if (response != null)
            {
                // The chosen id is resolved in realOrCopy, which may be the copied session.
                return realOrCopy.GetInstanceFromId(response.ChosenCards[0]);
            }
            if (allowNull)
            {
                return null;
            }

            return options[0];
        }

        /// <summary>
        /// Null-allowing form, used where a missing pick should mean passing.
        /// </summary>
        CardInstance? InstallFakeOutAgendaOrNull(CGameState gameState, List<CardInstance> options, int cacheID)
        {
            return InstallFakeOutAgenda(gameState, options, cacheID, true);
        }

        #endregion


        #region Marilyn Campaign

        bool Slot_MarilynCampaign_TriggeredAbility_1_Condition_0(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Usable only in the corp pre-turn window with no rezzed unique copy. Payment must
            // also be possible: either three HQ cards, with agendas excluded because allowEmpty is
            // true, or one score-pile agenda to forfeit.
            return data.GameState.TurnState == TurnState.CorpPreTurnBeginsWindow && !IsUniqueCopyAlreadyRezzed(data.GameState, data.ThisCard) && (GetBestCostPaymentChoices(data.GameState, data.GameState.HQ.Hand, true).Count == 3 || GetBestCostPaymentChoices(data.GameState, data.GameState.CorpScorePile, true).Count == 1);
        }

        int Slot_MarilynCampaign_TriggeredAbility_1_CustomData_8(SimpleChoiceForAbilityHintData data)
        {
            // Returns 0 whenever three HQ cards cannot be gathered; this also covers the case
            // where only the forfeit route was available.
            if (GetBestCostPaymentChoices(data.GameState, data.GameState.HQ.Hand, true).Count != 3)
            {
                return 0;
            }
            return 1;
        }

        List<CardInstance> Slot_MarilynCampaign_TriggeredAbility_1_CustomData_9(CardChoiceForAbilityHintData data)
        {
            // Here allowEmpty is false, so agendas in HQ also count as trash candidates.
            return GetBestCostPaymentChoices(data.GameState, data.CardInstances, false);
        }

        #endregion


        #region Mental Health Clinic

        bool Slot_MentalHealthClinic_TriggeredAbility_2_Condition_11(ActionReplacementHintData data)
        {
            // Requires at least two HQ cards and a suggested HQ-to-R&D move. The replacing
            // action's own card is left out of that search, so it is never moved.
            return data.GameState.HQ.Hand.Count > 1
                && GetBestCardsToMoveFromHQToRnD(
                    data.GameState, data.GameState.HQ.Hand.Where(c => c != data.NewAction.Card1).ToList(), true, 0, 1
                ).Count > 0;
        }

        bool Slot_MentalHealthClinic_TriggeredAbility_3_Condition_12(ActionReplacementHintData data)
        {
            // Accepts either a suggested move from the whole hand or a good ice install from HQ.
            return GetBestCardsToMoveFromHQToRnD(data.GameState, data.GameState.HQ.Hand, true, 0, 1).Count > 0
                || HasGoodIceInstallFromHQ(data.GameState);
        }

        #endregion


        #region Prisec

        /// <summary>
        /// Picks a mode by the first letter of each option's text. divinit stays true unless the
        /// last entry of the top execution context is a mode selection with fewer than two
        /// resolutions left. While more resolutions remain, it prefers P when no new trees are
        /// allowed or the last ranked action was Advance, then D if HQ has cards, else G. On the
        /// last resolution, the order is P on Advance, then I, then G unless D exists and the
        /// economy is sufficient, and finally D.
        /// </summary>
        int Slot_Prisec_TriggeredAbility_2_CustomData_13(SimpleChoiceForAbilityHintData data)
        {
            bool divinit = true;
            if (data.GameState.HACK_GetTimingEngine().GetTopExecutionContextOrNull() is { } executionContext && executionContext.ContextStack.Any() && executionContext.ContextStack.Last() is ModeSelectionContext { NumResolutionsLeft: < 2})
            {
                divinit = false;
            }
            // ToDictionary throws if two options share a first character, so option texts must
            // start with distinct letters.
            Dictionary<char, int> chosenOptionForLetter = data.SimpleOptions.ToDictionary(so => so.Item2[0], so => so.Item1);
            // The first ranked corp action type that is not PlayEventOrOp. If the list is empty or
            // holds only operations, this is the enum default.
            PlayerActionType bestActionPotentialModels = CorpLastRankedActionModels
                .Select(aam => aam.Item1.Type)
                .Where(pat => pat != PlayerActionType.PlayEventOrOp)
                .FirstOrDefault();
            
            if (divinit)
            {
                if (!AreNewTreesAllowed || bestActionPotentialModels == PlayerActionType.Advance)
                {
                    if (chosenOptionForLetter.ContainsKey('P'))
                    {
                        return chosenOptionForLetter['P'];
                    }
                }
                if (chosenOptionForLetter.ContainsKey('D') && data.GameState.HQ.Hand.Count > 0)
                {
                    return chosenOptionForLetter['D'];
                }
                // G must be present here; a missing key throws.
                return chosenOptionForLetter['G'];
            }
            // No divinit.
            if (chosenOptionForLetter.ContainsKey('P') && bestActionPotentialModels == PlayerActionType.Advance)
            {
                return chosenOptionForLetter['P'];
            }
            if (chosenOptionForLetter.ContainsKey('I') && HasGoodIceInstallFromHQ(data.GameState))
            {
                return chosenOptionForLetter['I'];
            }
            if (chosenOptionForLetter.ContainsKey('G'))
            {
                if (!chosenOptionForLetter.ContainsKey('D') || !IsSufficientEconomy(data.GameState, PlayerSide.Corporation, true))
                {
                    return chosenOptionForLetter['G'];
                }
            }
            // Choose a draw if no install or agenda found so far.
            return chosenOptionForLetter['D'];
        }

        CardInstance? Slot_Prisec_TriggeredAbility_3_CustomData_15(CardChoiceForAbilityHintData data)
        {
            // A non-empty offer is assumed. An uninstalled first card means a single HQ-to-R&D
            // move, where First() throws if the helper returns nothing. Otherwise the best card to
            // advance is chosen.
            return !data.CardInstances[0].IsInstalled()
                ? GetBestCardsToMoveFromHQToRnD(data.GameState, data.CardInstances, true, 1, 1).First()
                : GetBestCardToAdvance(
                    data.GameState, data.CardInstances, true, false, null
                );
        }

        #endregion

        #region Firmware Updates

        AvailableActionModel? Slot_FirmwareUpdates_TriggeredAbility_2_CustomData_16(AvailableActionsHintData data)
        {
            // Both passes use the same flags: PriorityOnly and Inhibit set.
            RankedInstallFlags flags = new()
            {
                PriorityOnly = true,
                Inhibit = true
            };
            // The first pass keeps only installs onto servers with ice. An unknown server id gives
            // null, and null >= 1 is false, so those installs drop out.
            LabelledAction? toReturn = GetRankedCorpInstallOptions(data.GameState, data.AvailableActionModels.Where(
                aam => data.GameState.GetServerByID(aam.ServerId)?.Ice.Count >= 1
            ).ToList(), flags, int.MaxValue).FirstOrDefault();
            if (toReturn != null)
            {
                return toReturn.Action;
            }
            // Falls back to all offered installs; returns null if nothing is ranked.
            return GetRankedCorpInstallOptions(data.GameState, data.AvailableActionModels, flags, int.MaxValue).FirstOrDefault()?.Action;
        }

        /// <summary>
        /// Builds every cost-free pairing of HQ ice with an already-iced server and asks whether
        /// any pass the priority-only ranking. Example: 2 iced servers × 3 ice in HQ makes 6
        /// hypothetical installs. These are built directly, without a LegalActions check.
        /// </summary>
        bool HasGoodIceInstallFromHQ(CGameState gameState)
        {
            List<Server> serversWithIce = gameState.Servers.Where(s => s.Ice.Count >= 1).ToList();
            if (serversWithIce.Count < 1)
            {
                return false;
            }
            List<CardInstance> iceInHQ = gameState.HQ.Hand.Where(c => c.Info.Type == CardType.ICE).ToList();
            if (iceInHQ.Count < 1)
            {
                return false;
            }
            List<AvailableActionModel> installs = new();
            foreach (Server server in serversWithIce)
            {
                foreach (CardInstance ice in iceInHQ)
                {
                    installs.Add(new AvailableActionModel() { Type = PlayerActionType.InstallCorp, ServerId = server.InstanceID, Card1Id = ice.InstanceID, IgnoreAllCosts = true });
                }
            }
            return GetRankedCorpInstallOptions(gameState, installs, new RankedInstallFlags() { PriorityOnly = true, Inhibit = true }, int.MaxValue).Count > 0;
        }

        #endregion

        #region Reconstruction Contract

        /// <summary>
        /// The first option's zone selects the mode, so options are assumed to share one zone.
        /// Archives gives the single best credit-economy transaction. HQ needs at least three cards
        /// and yields three cards to pay with. The score pile gives one agenda to forfeit. Any
        /// other zone, or any failure, returns an empty list.
        /// </summary>
        List<CardInstance> GetBestCostPaymentChoices(CGameState gameState, List<CardInstance> options, bool allowEmpty = false)
        {
            if (options.Count < 1)
            {
                return new();
            }

            if (options[0].Zone == CardInstanceZoneType.Archives)
            {
                AvailableActionModel? aam = GetBestCreditEconomyActionOrNull(
                    gameState,
                    MakeAAMListFromArchiveCards(gameState, options)
                );
                if (aam != null)
                {
                    CardInstance? toReturn = gameState.GetInstanceFromId(aam.Card1Id);
                    if (toReturn != null)
                    {
                        return new() { toReturn };
                    }
                }
                return new();
            }

            if (options[0].Zone == CardInstanceZoneType.HQ && options.Count >= 3)
            {
                List<CardInstance> transactions = new();
                List<CardInstance> trashCandidates = new();
                foreach (CardInstance option in options)
                {
                    if (option.Info.Type == CardType.Operation && option.GetFinalSubtypes().Contains(Subtype.Transaction))
                    {
                        transactions.Add(option);
                        // Three transactions alone pay the cost, so nothing is trashed.
                        if (transactions.Count == 3)
                        {
                            return transactions;
                        }
                        continue;
                    }
                    // Example: a 5-card hand with 1 transaction and 2 agendas, with allowEmpty
                    // true, leaves 2 candidates for 2 slots. Both are trashed and the transaction
                    // is appended.
                    if (option.Info.Type != CardType.Agenda || !allowEmpty)
                    {
                        trashCandidates.Add(option);
                    }
                }
                int numToTrash = 3 - transactions.Count;
                if (trashCandidates.Count < numToTrash)
                {
                    return new();
                }
                List<CardInstance> toTrash = GetBestTrashChoices(gameState, trashCandidates, PlayerSide.Corporation, numToTrash, numToTrash, ChooseCardsRequestReason.EffectCost);
                // If the helper cannot return exactly numToTrash cards, control falls through. The
                // score-pile test then fails, and an empty list is returned.
                if (toTrash.Count == numToTrash)
                {
                    toTrash.AddRange(transactions);
                    return toTrash;
                }
            }

            if (options[0].Zone == CardInstanceZoneType.CorpScorePile)
            {
                CardInstance? toForfeit = GetBestAgendaToForfeit(gameState, options, allowEmpty);
                if (toForfeit != null)
                {
                    return new() { toForfeit };
                }
            }
            return new();
        }

        /// <summary>
        /// Creates one play proposal per distinct transaction title in the Archives discard, using
        /// the first card with each title, and expands each through LegalActions.
        /// </summary>
        internal static List<AvailableActionModel> MakeAAMListFromArchiveCards(CGameState gameState, List<CardInstance> options)
        {
            return gameState.Archives.Discard
                .Where(c => c.Info.Type == CardType.Operation && c.GetFinalSubtypes().Contains(Subtype.Transaction))
                .Select(c => c.Info.Title)
                .Distinct()
                .ToList()
                .Select(title =>
                    new AvailableAction() { Type = PlayerActionType.PlayEventOrOp, Card1 = (gameState.Archives.Discard.First(c => c.Info.Title == title)) }
                )
                .SelectMany(proposedAction => LegalActions.ProcessProposedAction(PlayerSide.Corporation, proposedAction, gameState)).ToList();
        }

        #endregion

        #region Supernova 2177

        int Slot_Supernova_TriggeredAbility_1_Condition_18(SimpleChoiceForAbilityHintData data)
        {
            if (!data.AbilityInvocationData.SourceCard.IsRezzed)
            {
                // Count > 0 is needed because Min throws on an empty score pile. Returns 1 only
                // when the tight economy check fails and a score-pile agenda worth at most 1 point
                // exists.
                if (!IsSufficientEconomy(data.GameState, PlayerSide.Corporation, true)
                    && data.GameState.CorpScorePile.Count > 0
                    && data.GameState.CorpScorePile.Min(c => (c.GetFinalAgendaPoints())) <= 1
                )
                {
                    return 1;
                }
                return 0;
            }
            // With the source card rezzed, the first offered option's index is returned.
            return data.SimpleOptions[0].Item1;
        }

        CardInstance Slot_Supernova_TriggeredAbility_3_CustomData_19(CardChoiceForAbilityHintData data)
        {
            // Only the first card's zone decides between forfeiting and trashing.
            return data.CardInstances[0].Zone == CardInstanceZoneType.CorpScorePile
                ? GetBestAgendaToForfeit(data.GameState, data.CardInstances)
                : GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation);
        }

        #endregion


        #region Unsanctioned Research

        int Slot_UnsanctionedResearch_TriggeredAbility_3_CustomData_20(SimpleChoiceForAbilityHintData data)
        {
            // Returns 0 when some advanceable card is worth advancing, else 1.
            return GetBestCardToAdvanceOrNull(data.GameState, data.GameState.GetAdvanceableCards(), true) != null ? 0 : 1;
        }

        PlayerActionType Slot_UnsanctionedResearch_TriggeredAbility_1_CustomData_21(CardSpecificAvailableActionsHintData data)
        {
            return GetBestCardToAdvanceOrNull(data.GameState, data.GameState.GetAdvanceableCards(), true) != null ? PlayerActionType.SelectTrigger : PlayerActionType.PassPriority;
        }

        CardInstance Slot_UnsanctionedResearch_TriggeredAbility_2_CustomData_22(CardChoiceForAbilityHintData data)
        {
            return GetBestCardToAdvance(data.GameState, data.CardInstances, true);
        }

        #endregion

        int ChooseFirstOptionIfNewTreesAllowed(SimpleChoiceForAbilityHintData data)
        {
            // Returns -1, the same value GetBestSimpleIndex gives when no hint answers.
            return AreNewTreesAllowed ? 0 : -1;
        }

        double GetMahkotaLangitServerValue(CardSpecificServerHintData data)
        {
            // A null server, or a root with no asset, is worth 0.
            if (data.Server == null || !data.Server.Root.Any(c => c.Info.Type == CardType.Asset))
            {
                return 0d;
            }
            // Base value plus two bonuses: one for any unrezzed ice costing more than 1 credit to
            // rez, and one for any such unrezzed asset. Example: a rezzed asset and one unrezzed
            // 3-credit ice give the base plus the ice bonus.
            return CorpStrategyParameters.MahkotaLangitValueIncreaseTrashCost
                + (data.Server.Ice.Any(c => !c.IsRezzed && c.Info.Type == CardType.ICE && data.GameState.GetRezCost(c).Credits > 1) ? CorpStrategyParameters.MahkotaLangitValueUnrezzedIce : 0d)
                + (data.Server.Root.Any(c => !c.IsRezzed && c.Info.Type == CardType.Asset && data.GameState.GetRezCost(c).Credits > 1) ? CorpStrategyParameters.MahkotaLangitValueUnrezzedAsset : 0d);
        }

        bool IsForActionReplacementOrUseful(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return data.ForPurposes.Contains(For.ActionReplacement) || MahkotaHangzhouIsRelevant(data.GameState, data.ThisCard, data.AvailableActions);
        }

        bool IsActionReplacementUseful(ActionReplacementHintData data)
        {
            // Only the replaced action is passed as the available action for the relevance check.
            return MahkotaHangzhouIsRelevant(data.GameState, data.NewAction.Card1, new List<AvailableAction>() { data.OldAction });
        }
    }
}
