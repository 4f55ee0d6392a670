/*
 * Picks cards for the Corp AI: which card to move into HQ from a list or from Archives, whether a
 * card goes on top or bottom of R&D, which Corp card to install from HQ or a set-aside zone, and
 * how to label ICE install options. Each chooser walks a fixed priority order of card categories
 * and falls back to a default pick when none match. The Archives chooser can hand its decision to
 * the non-agenda HQ chooser, the multi-card Archives chooser calls the single-card one repeatedly,
 * and the R&D placement uses the HQ chooser in its strict mode. The HQ and set-aside install
 * methods wrap the zone installer and fall back to a pass-priority action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Called when choosing a single card to air-lock in HQ during or before a run on it
        /// </summary>
        public CardInstance GetBestNonAgendaCardToMoveToHQOrNull(CGameState gameState, List<CardInstance> cardsToChooseFrom, bool willBeRevealed, List<CardInstance> overrideHQCards = null, bool onlyTheBest = false)
        {
            // ToList builds a new list, so the caller's list is left as it was; the fallback at
            // the end also reads this filtered list, so any card returned here is a non-agenda.
            cardsToChooseFrom = cardsToChooseFrom.Where(c => c.Info.Type != CardType.Agenda).ToList();

            if (cardsToChooseFrom.Count == 0)
            {
                return null;
            }

            // Keeps the first card seen for each title, so later checks judge each title once and
            // earlier copies win: [A1, B, A2] becomes [A1, B].
            List<CardInstance> distinctByTitle = new List<CardInstance>();

            foreach (var card in cardsToChooseFrom)
            {
                if (!distinctByTitle.Any(c => c.Info.Title == card.Info.Title))
                {
                    distinctByTitle.Add(card);
                }
            }

            // Categories are tried in a fixed order, and the first card matching the earliest one
            // wins: fast advance now, tag punishment, damage operation, fast advance later,
            // high-value target, then economy and ICE.
            var fastAdvanceNow = distinctByTitle.Any(c => IsCardUsefulFor(gameState, c, For.FastAdvanceNow));

            if (fastAdvanceNow)
            {
                for (int i = 0; i < distinctByTitle.Count; ++i)
                {
                    var targetCard = distinctByTitle[i];

                    if (IsCardUsefulFor(gameState, targetCard, For.FastAdvanceNow))
                    {
                        return targetCard;
                    }
                }
            }

            // Tag-punishment cards are considered only while the tag count is above zero.
            if (gameState.Tags > 0)
            {
                for (int i = 0; i < distinctByTitle.Count; ++i)
                {
                    var targetCard = distinctByTitle[i];

                    if (IsCardUsefulFor(gameState, targetCard, For.TagPunishment))
                    {
                        return targetCard;
                    }
                }
            }

            var damageNow = distinctByTitle.Any(c => IsCardUsefulFor(gameState, c, For.DamageOperation));

            if (damageNow)
            {
                for (int i = 0; i < distinctByTitle.Count; ++i)
                {
                    var targetCard = distinctByTitle[i];

                    if (IsCardUsefulFor(gameState, targetCard, For.DamageOperation))
                    {
                        return targetCard;
                    }
                }
            }

            var fastAdvanceCardAvailable = distinctByTitle.Any(c => IsCardUsefulFor(gameState, c, For.FastAdvanceLater));

            if (fastAdvanceCardAvailable)
            {
                for (int i = 0; i < distinctByTitle.Count; ++i)
                {
                    var targetCard = distinctByTitle[i];

                    if (IsCardUsefulFor(gameState, targetCard, For.FastAdvanceLater))
                    {
                        return targetCard;
                    }
                }
            }

            // overrideHQCards lets a caller judge against a given hand; otherwise a copy of the
            // current HQ hand is used.
            var realHQCards = overrideHQCards ?? gameState.HQ.Hand.ToList();

            // A high-value target is picked only when the choice stays hidden and HQ holds none
            // yet, so HQ gains one it lacked.
            if (!willBeRevealed && realHQCards.None(c => IsHighValueTarget(gameState, c)))
            {
                for (int i = 0; i < distinctByTitle.Count; ++i)
                {
                    var targetCard = distinctByTitle[i];

                    if (IsHighValueTarget(gameState, targetCard))
                    {
                        return targetCard;
                    }
                }
            }

            // In strict mode a null result means no card matched any of the categories above;
            // GetWhetherRndTopOrBottom relies on this to decide top or bottom.
            if (onlyTheBest)
            {
                return null;
            }

            // Builds action models so the action-ranking helpers can score the candidates: Event
            // cards become play actions and cards of every other type become install actions.
            List<AvailableActionModel> allowedToPlay = distinctByTitle.Select(c =>
                new AvailableActionModel()
                {
                    Type = c.Info.Type == CardType.Event ? PlayerActionType.PlayEventOrOp : PlayerActionType.InstallCorp,
                    Card1Id = c.InstanceID,
                }).ToList();

            // The economy check is made twice: here with default settings, and again below with
            // false as the last argument, but only when this first check passes.
            var noGoodMoney = !IsSufficientEconomy(gameState, PlayerSide.Corporation);

            if (noGoodMoney)
            {
                var bestEconomy = GetBestCreditEconomyActionOrNull(gameState, allowedToPlay);

                if (bestEconomy != null)
                {
                    return gameState.GetInstanceFromId(bestEconomy.Card1Id);
                }
            }

            // Only play actions are ranked here, and the highest-ranked one is taken.
            var playDangerMitigationOperation = GetBestActions(gameState, allowedToPlay.Where(aam => aam.Type == PlayerActionType.PlayEventOrOp).ToList()).FirstOrDefault();

            if (playDangerMitigationOperation != null)
            {
                return gameState.GetInstanceFromId(playDangerMitigationOperation.Card1Id);
            }

            // ICE is chosen only when HQ holds no affordable ICE and the candidates do; the first
            // affordable candidate is returned.
            var hqCardsAffordableIce = GetAffordableIce(gameState, null, realHQCards);

            var arcAffordableIce = GetAffordableIce(gameState, null, distinctByTitle);

            if (hqCardsAffordableIce.Count < 1 && arcAffordableIce.Count > 0)
            {
                return arcAffordableIce[0];
            }

            if (!noGoodMoney)
            {
                var notGreatMoney = !IsSufficientEconomy(gameState, PlayerSide.Corporation, false);

                if (notGreatMoney)
                {
                    var bestEconomy = GetBestCreditEconomyActionOrNull(gameState, allowedToPlay);

                    if (bestEconomy != null)
                    {
                        return gameState.GetInstanceFromId(bestEconomy.Card1Id);
                    }
                }
            }

            // Fallback: the first non-agenda card in input order, which is also the first entry of
            // the de-duplicated list.
            return cardsToChooseFrom[0];
        }

        /// <summary>
        /// Called when choosing a single card to retrieve from archives in response to an attack
        /// </summary>
        public CardInstance GetBestCardToMoveFromArchivesToHQ(CGameState gameState, List<CardInstance> cardsToChooseFrom, Server serverUnderThreat = null, bool allowNull = false)
        {
            // An empty list returns null even when allowNull is false.
            if (cardsToChooseFrom.Count < 1)
            {
                return null;
            }

            // This flag decides whether the later fallbacks must return some card rather than
            // null.
            bool returnFirstIfMainOptionFails = !allowNull;

            List<CardInstance> distinctByTitle = new List<CardInstance>();

            foreach (var card in cardsToChooseFrom)
            {
                if (!distinctByTitle.Exists(c => c.Info.Title == card.Info.Title))
                {
                    distinctByTitle.Add(card);
                }
            }

            // When HQ is threatened and already holds an agenda, the choice is made here and the
            // rest of the method is skipped.
            if (serverUnderThreat is HQ)
            {
                var agendaInHQ = gameState.HQ.Hand.Any(c => c.Info.Type == CardType.Agenda);

                if (agendaInHQ)
                {
                    returnFirstIfMainOptionFails = true; // don't return null because we don't want to take meat damage

                    // With 4 or more Corp credits, a Snare! candidate is returned before anything
                    // else.
                    if (gameState.CorpCredits >= 4)
                    {
                        foreach (var card in distinctByTitle)
                        {
                            if (card.Info.Title == "Snare!")
                            {
                                return card;
                            }
                        }
                    }

                    // Otherwise the non-agenda chooser decides, with willBeRevealed set, so its
                    // hidden high-value-target branch cannot fire.
                    return GetBestNonAgendaCardToMoveToHQOrNull(gameState, distinctByTitle, true);
                }
            }

            // Any agenda candidate wins next; the one with the most agenda points is taken, and
            // ties keep list order because OrderByDescending is stable.
            var agendaAvailable = distinctByTitle.Any(c => c.Info.Type == CardType.Agenda);

            if (agendaAvailable)
            {
                return distinctByTitle.Where(c => c.Info.Type == CardType.Agenda).OrderByDescending(c => c.Info.AgendaPoints).First();
            }

            // Fast-advance-now cards count only when some installed Corp card is an agenda.
            var fastAdvance = gameState.GetInstalledCorpCards().Any(c => c.Info.Type == CardType.Agenda);

            // Collects fast-advance-now cards, then damage-operation cards; a card matching both
            // appears twice.
            List<CardInstance> good = new List<CardInstance>();

            if (fastAdvance)
            {
                for (int i = 0; i < distinctByTitle.Count; ++i)
                {
                    var targetCard = distinctByTitle[i];

                    if (IsCardUsefulFor(gameState, targetCard, For.FastAdvanceNow))
                    {
                        good.Add(targetCard);
                    }
                }
            }

            for (int i = 0; i < distinctByTitle.Count; ++i)
            {
                var targetCard = distinctByTitle[i];

                if (IsCardUsefulFor(gameState, targetCard, For.DamageOperation))
                {
                    good.Add(targetCard);
                }
            }

            // For each good card, simulates choosing it on a copy of the session, passes priority
            // until some other kind of request appears, and returns the card if a card with the
            // same title is then offered in an available action, meaning it could be used right
            // after being retrieved.
            if (gameState.HACK_GetGameSession().GetCurrentRequest() is ChooseCardsRequest ccr)
            {
                foreach (var card in good)
                {
                    var response = new ChooseCardsResponse() { ChosenCards = new List<int>() { card.InstanceID } };

                    if (ccr.IsSatisfiedBy(response, gameState.HACK_GetGameSession()))
                    {
                        var sessionCopy = gameState.HACK_GetGameSession().CreateCopy();

                        sessionCopy.SubmitResponse(response, true);

                        // Ends when the copied session has no request left, or its request is not
                        // an action request offering a pass.
                        while (sessionCopy.GetCurrentRequest() != null)
                        {
                            if (sessionCopy.GetCurrentRequest() is AvailableActionsRequest aar)
                            {
                                if (aar.Actions.Exists(aam => aam.Type == PlayerActionType.PassPriority))
                                {
                                    sessionCopy.SubmitResponse(new AvailableActionsResponse() { ChosenAction = aar.Actions.First(aam => aam.Type == PlayerActionType.PassPriority) }, true);
                                    continue;
                                }
                            }

                            break;
                        }

                        if (sessionCopy.GetCurrentRequest() != null)
                        {
                            if (sessionCopy.GetCurrentRequest() is AvailableActionsRequest req)
                            {
                                if (req.Actions.Exists(aam => sessionCopy.GameState.GetInstanceFromId(aam.Card1Id)?.Info.Title == card.Info.Title))
                                {
                                    return card;
                                }
                            }
                        }
                    }
                }
            }

            // If no simulated card could be used straight away, the first good card is taken, but
            // only when a non-null result is wanted.
            if (returnFirstIfMainOptionFails && good.Count > 0)
            {
                return good.First();
            }

            // Fast-advance-later cards are considered even when null is allowed.
            for (int i = 0; i < distinctByTitle.Count; ++i)
            {
                var targetCard = distinctByTitle[i];

                if (IsCardUsefulFor(gameState, targetCard, For.FastAdvanceLater))
                {
                    return targetCard;
                }
            }

            if (!returnFirstIfMainOptionFails)
            {
                return null;
            }

            // Last fallback: the first distinct card, which is an agenda only if the agenda branch
            // above was not taken.
            return distinctByTitle[0];
        }

        /// <summary>
        /// serverUnderThreat is not passed on; null goes in its place, so the HQ branch of the main
        /// method is never taken from here.
        /// </summary>
        public CardInstance GetBestCardToMoveFromArchivesToHQOrNull(CGameState gameState, List<CardInstance> cardsToChooseFrom, Server serverUnderThreat = null)
        {
            return GetBestCardToMoveFromArchivesToHQ(gameState, cardsToChooseFrom, null, allowNull: true);
        }

        /// <summary>
        /// Called when an exact number of cards is to be retrieved from archives in response to R&D access
        /// </summary>
        public List<CardInstance> GetBestCardsToMoveFromArchivesToHQ(CGameState gameState, List<CardInstance> cardsToChooseFrom, int min, int max, Server serverUnderThreat = null)
        {
            // Returns an empty list when max is below 1 or there is nothing to choose, even if min
            // is above 0.
            if (max < 1 || cardsToChooseFrom.Count < 1)
            {
                return new List<CardInstance>();
            }

            List<CardInstance> chosen = new List<CardInstance>();

            List<CardInstance> remaining = new List<CardInstance>(cardsToChooseFrom);

            CardInstance nextCardOrNull = null;

            // Picks one card per pass: forced picks until min is reached, optional picks after
            // that. With min 1, max 2 and three cards, the first pick is forced, the second may be
            // null, and the loop stops on null, on reaching max, or when no cards remain.
            do
            {
                // Choose a card.

                if (chosen.Count < min)
                {
                    // Try to choose here cards first that need HQ protection in response to an R&D access

                    nextCardOrNull = GetBestCardToMoveFromArchivesToHQ(gameState, remaining, null, allowNull: false);
                }
                else
                {
                    // now we can choose not to, because we've selected the bare minimum of requirements

                    nextCardOrNull = GetBestCardToMoveFromArchivesToHQOrNull(gameState, remaining, null);
                }

                if (nextCardOrNull != null)
                {
                    chosen.Add(nextCardOrNull);
                    // Removing the pick keeps it from being offered again on the next pass.
                    remaining.Remove(nextCardOrNull);
                    continue;
                }
            }
            while (nextCardOrNull != null && (chosen.Count < max && remaining.Count > 0));

            return chosen;
        }

        public TopOrBottom GetWhetherRndTopOrBottom(CGameState gameState, CardInstance cardToPlace, bool willBeRevealed = false)
        {
            // During a run on R&D, non-agendas go on top and agendas go to the bottom.
            if (gameState.CurrentServer is RnD)
            {
                if (cardToPlace.Info.Type != CardType.Agenda)
                {
                    return TopOrBottom.Top;
                }
                else
                {
                    return TopOrBottom.Bottom;
                }
            }
            else
            {
                // When HQ holds no agenda, agendas go on top and other cards go to the bottom.
                if (gameState.HQ.Hand.None(c => c.Info.Type == CardType.Agenda))
                {
                    if (cardToPlace.Info.Type != CardType.Agenda)
                    {
                        return TopOrBottom.Bottom;
                    }
                    else
                    {
                        return TopOrBottom.Top;
                    }
                }

                // Otherwise the card goes on top only if the strict HQ chooser accepts it. Agendas
                // are filtered out there, so an agenda always ends up at the bottom in this case.
                if (GetBestNonAgendaCardToMoveToHQOrNull(gameState, new List<CardInstance>() { cardToPlace }, willBeRevealed, overrideHQCards: gameState.HQ.Hand.ToList(), onlyTheBest: true) != null)
                {
                    return TopOrBottom.Top;
                }

                return TopOrBottom.Bottom;
            }
        }

        public AvailableActionModel GetBestInstallCorpFromZoneOrNull(CGameState gameState, List<AvailableActionModel> availableActionModels, CardInstanceZoneType cardInstanceZoneType, bool inhibit = false)
        {
            // Free ICE installs are gathered from every zone, not only cardInstanceZoneType, and
            // checked before the zone filter.
            var freeInstallIce = availableActionModels.Where(
                aam => aam.Type == PlayerActionType.InstallCorp
                && gameState.GetInstanceFromId(aam.Card1Id)?.Info.Type == CardType.ICE
                && (aam.IgnoreAllCosts || aam.IgnoreInstallCosts))
                .Select(aam => gameState.GetInstanceFromId(aam.Card1Id)).ToList();

            // Keeps free ICE whose rez cost can be paid and that is worth rezzing against the
            // current run server.
            var freeInstallCardIds = freeInstallIce.Where(
                c => gameState.CanPayCosts(c, gameState.GetRezCost(c), SpendingType.Rez, PlayerSide.Corporation)
                && IsIceWorthRezzing(gameState, c, GetRunServer(gameState)))
                .Select(c => c.InstanceID)
                .Distinct()
                .ToList();

            if (freeInstallCardIds.Count > 0)
            {
                // Prefers the least-protected server (protection score with 0), then the card with
                // the higher printed cost; ICE with no info counts as cost 0.
                return availableActionModels
                    .Where(aam => freeInstallCardIds.Contains(aam.Card1Id))
                    .OrderBy(aam => GetServerProtectionScore(gameState, gameState.GetServerByID(aam.ServerId), 0))
                    .ThenByDescending(aam => gameState.GetInstanceFromId(aam.Card1Id)?.Info.Cost ?? 0)
                    .First();
            }

            // Installs from HQ always run inhibited, overriding what the caller passed.
            if (cardInstanceZoneType == CardInstanceZoneType.HQ)
            {
                // Do not install unnecessarily in front of an agenda

                inhibit = true;
            }

            var allowedInstalls = availableActionModels.Where(
                aam => aam.Type == PlayerActionType.InstallCorp
                && gameState.GetInstanceFromId(aam.Card1Id).Zone == cardInstanceZoneType).ToList();

            // Removes actions for duplicate card names so each title is ranked once; the top
            // ranked option wins, or null when nothing ranks.
            var installOptions = GetActionsWithoutDuplicateCardName(gameState, allowedInstalls);

            AvailableActionModel bestAction = null;

            if (installOptions.Count > 0)
            {
                bestAction = GetRankedCorpInstallOptions(gameState, installOptions, new RankedInstallFlags()
                {
                    Inhibit = inhibit
                }).FirstOrDefault()?.Action;
            }

            return bestAction;
        }

        public AvailableActionModel GetBestInstallCorpFromHQOrPassPriority(CGameState gameState, List<AvailableActionModel> availableActionModels)
        {
            var bestFromZone = GetBestInstallCorpFromZoneOrNull(gameState, availableActionModels, CardInstanceZoneType.HQ);

            if (bestFromZone != null)
            {
                return bestFromZone;
            }

            // Returns null when neither an install nor a pass action is available.
            return availableActionModels.FirstOrDefault(aam => aam.Type == PlayerActionType.PassPriority);
        }

        public AvailableActionModel GetBestInstallCorpFromSetAsideOrPassPriority(CGameState gameState, List<AvailableActionModel> availableActionModels, bool inhibit)
        {
            var bestFromZone = GetBestInstallCorpFromZoneOrNull(gameState, availableActionModels, CardInstanceZoneType.SetAside, inhibit);

            if (bestFromZone != null)
            {
                return bestFromZone;
            }

            // Same fallback as the HQ variant, except that the inhibit flag comes from the caller.
            return availableActionModels.FirstOrDefault(aam => aam.Type == PlayerActionType.PassPriority);
        }

        public List<LabelledAction> GetIceInstallOptions(CGameState gameState, List<AvailableActionModel> legalOptions, Server serverToInstallTo = null, RankedInstallFlags rankedInstallFlags = default, Action<string> logFunc = null)
        {
            List<LabelledAction> labelledActions = new List<LabelledAction>();

            // Each ICE card goes into one list only, decided by the first eligible action seen for
            // it: free when that action ignores all or install costs.
            var freeInstallIce = new List<CardInstance>();
            var normalPriceIce = new List<CardInstance>();

            foreach (var action in legalOptions)
            {
                if (action.Type == PlayerActionType.InstallCorp)
                {
                    var card = gameState.GetInstanceFromId(action.Card1Id);

                    if (card.IsIce && !normalPriceIce.Contains(card) && !freeInstallIce.Contains(card))
                    {
                        if (!IsActionExcluded(gameState, legalOptions, action, new HashSet<For>()))
                        {
                            var availableList = action.IgnoreAllCosts || action.IgnoreInstallCosts ? freeInstallIce : normalPriceIce;

                            // A ServerId of -1 stands for a new server and is kept only when no
                            // target server is given; otherwise only actions aimed at the target
                            // server count.
                            if (action.ServerId == -1 && serverToInstallTo == null) // new server
                            {
                                availableList.Add(card);
                            }
                            else if (serverToInstallTo != null && action.ServerId == serverToInstallTo.InstanceID)
                            {
                                availableList.Add(card);
                            }
                        }
                    }
                }
            }

            // Only the normal-price list is logged here; free ICE shows up in the later logs.
            logFunc?.Invoke($"ICE cards that could be installed in {serverToInstallTo?.ToString() ?? "new server"}: {string.Join(", ", normalPriceIce)}");

            // A new empty server is preferred against unless a high-value-target server exists or
            // fewer than 2 effective Corp clicks remain.
            var prefersNotNewEmpty = true;

            if (GetHighValueTargetServer(gameState) != null)
            {
                prefersNotNewEmpty = false;
                logFunc?.Invoke("Prefer not new empty, a HVT is installed");
            }
            else if (GetEffectiveRemainingClicks(gameState, PlayerSide.Corporation) < 2)
            {
                prefersNotNewEmpty = false;
                logFunc?.Invoke("Prefer not new empty, too few clicks left");
            }

            // Affordable ICE is labelled when a target server is given, or for a new server when
            // prefersNotNewEmpty still holds.
            if (serverToInstallTo != null || prefersNotNewEmpty)
            {
                // The normal-price list is checked with false and the free list with true, then
                // the two results are joined.
                var affordablePriceIce = GetAffordableIce(gameState, serverToInstallTo, normalPriceIce, false).Concat(GetAffordableIce(gameState, serverToInstallTo, freeInstallIce, true)).ToList();

                logFunc?.Invoke("Affordable ice: " + string.Join(", ", affordablePriceIce));

                for (int i = 0; i < affordablePriceIce.Count; ++i)
                {
                    var serverId = serverToInstallTo == null ? -1 : serverToInstallTo.InstanceID;

                    // Looks up the legal action for this card and server; the server id is -1 for
                    // a new server.
                    labelledActions.Add(new LabelledAction(legalOptions.FirstOrDefault(action => action.Card1Id == affordablePriceIce[i].InstanceID && action.ServerId == serverId), ActionPriorityLabel.InstallAffordableIce, "GetIceInstallOptions affordable ice"));
                }
            }

            // With PriorityOnly set, unaffordable ICE is left out and only the affordable labels
            // are returned.
            if (!rankedInstallFlags.PriorityOnly)
            {
                var notAffordablePriceIce = GetNotAffordableIce(gameState, serverToInstallTo, normalPriceIce, false).Concat(GetNotAffordableIce(gameState, serverToInstallTo, freeInstallIce, true)).ToList();

                logFunc?.Invoke("Not affordable ice: " + string.Join(", ", notAffordablePriceIce));

                for (int i = 0; i < notAffordablePriceIce.Count; ++i)
                {
                    var serverId = serverToInstallTo == null ? -1 : serverToInstallTo.InstanceID;

                    labelledActions.Add(new LabelledAction(legalOptions.FirstOrDefault(action => action.Card1Id == notAffordablePriceIce[i].InstanceID && action.ServerId == serverId), ActionPriorityLabel.InstallNotAffordableIce, "GetIceInstallOptions not affordable ice"));
                }
            }

            return labelledActions;
        }
    }
}
