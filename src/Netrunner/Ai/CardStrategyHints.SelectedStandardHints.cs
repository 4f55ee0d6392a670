using JetBrains.Annotations;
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
        /// Selects the best program that is not yet installed to boost a run on the server (default cards: non-virus programs in the stack).
        /// </summary>
        private (CardInstance Card, double UtilityScoreAsSymmetricalToInstallOrNot) GetBestCardAndValueForPurposes(CGameState gameState, [CanBeNull] HashSet<For> forPurposes,
            [CanBeNull] Server serverToRun = null, [CanBeNull] List<CardInstance> cardInstances = null)
        {
            // A null server falls back to the server of the current run plan.
            if (serverToRun == null)
            {
                serverToRun = RunPlanning.Server;
            }

            if (forPurposes == null)
            {
                // Without explicit purposes, the cached run purposes for the server decide. With
                // no cache entry there is nothing to aim for, so no card is returned.
                var bestPurpose = GetCachedServerRunActionPurposesOrNull(serverToRun);
                if (bestPurpose == null)
                {
                    return (null, 0);
                }

                forPurposes = bestPurpose.Purposes;
            }

            if (cardInstances == null)
            {
                cardInstances = gameState.Stack
                    .Where(c => c.Info.Type == CardType.Program && !c.GetFinalSubtypes().Contains(Subtype.Virus))
                    .ToList();
            }

            // Keeps one candidate per title, namely the first copy in cardInstances, and drops
            // titles that already have an installed program. It also excludes cards useful as
            // icebreaker tutors, then expands each remaining card into the legal Runner install
            // actions for it. The purpose checks below all choose from this list.
            var actions = cardInstances
                .Select(c => c.Info.Title)
                .Distinct()
                .Where(t => gameState.InstalledPrograms()
                    .None(c => c.Info.Title == t))
                .Select(t => cardInstances.First(c => c.Info.Title == t))
                .Where(c => !IsCardUsefulFor(gameState, c, For.IcebreakerTutor))
                .Select(c => new AvailableAction
                {
                    Type = PlayerActionType.InstallRunner,
                    Card1 = c
                })
                .SelectMany(proposedAction => LegalActions.ProcessProposedAction(PlayerSide.Runner, proposedAction, gameState))
                .ToList();

            // The purposes are tried in a fixed order: additional access, then run potential, then
            // run assistance. The first one that yields a result wins, so reordering these blocks
            // changes which card is chosen when several purposes are requested.
            if (forPurposes.Contains(For.AdditionalRunAccess))
            {
                var bestRunAccess = GetBestAdditionalRunAccess(gameState, actions, serverToRun);
                if (bestRunAccess != null)
                {
                    return (
                        gameState.GetInstanceFromId(bestRunAccess.Action.Card1Id),
                        bestRunAccess.Value
                    );
                }
            }

            if (forPurposes.Contains(For.AdditionalRunPotential))
            {
                var bestImplicitRunBoost = GetBestAdditionalRunPotential(gameState, actions, serverToRun);
                if (bestImplicitRunBoost != null)
                {
                    return (
                        gameState.GetInstanceFromId(bestImplicitRunBoost.Action.Card1Id),
                        bestImplicitRunBoost.Value
                    );
                }
            }

            if (forPurposes.Contains(For.RunAssistance))
            {
                var bestRunAssistance = GetBestRunAssistance(gameState, actions, serverToRun);
                if (bestRunAssistance != null)
                {
                    return (
                        gameState.GetInstanceFromId(bestRunAssistance.Action.Card1Id),
                        bestRunAssistance.Value
                    );
                }
            }

            // This fallback uses the full cardInstances list, not the filtered actions. It always
            // reports a utility of 0, so callers can tell it apart from a scored pick.
            var bestIcebreakerMentioned = GetBestIcebreakerFromListNotInGripOrInstalled(gameState, cardInstances);
            if (bestIcebreakerMentioned != null)
            {
                return (bestIcebreakerMentioned, 0);
            }

            return (null, 0);
        }

        /// <summary> Standard behaviour for deciding whether to pay for an install: yes only if no hardware in the grip is a duplicate or a wasteful install. </summary>
        private int GuideStandard_DecideMayBuyCostOfInstall(SimpleChoiceForAbilityHintData data)
        {
            // Counts hardware per title across the playable grip and the installed Runner cards. A
            // count above 1 means the grip copy would be a duplicate.
            var installableOrInstalledHardwareByTitle = data.GameState.GetGripForPlayOrInstall()
                .Concat(data.GameState.GetInstalledRunnerCards())
                .Where(c => c.Info.Type == CardType.Hardware)
                .GroupBy(c => c.Info.Title)
                .ToDictionary(g => g.Key, g => g.Count());

            // Answers yes only when no hardware card in the grip is a duplicate or fails the basic
            // wasteful-install check. The check gets an empty action list and no extra context. A
            // grip with no hardware therefore always gives yes.
            if (!data.GameState.GetGripForRevealOrTrash()
                .Any(c =>
                    c.Info.Type == CardType.Hardware &&
                    (
                        (
                            installableOrInstalledHardwareByTitle.TryGetValue(c.Info.Title, out var installable) &&
                            installable > 1
                        ) ||
                        !IsBasicWastefulInstallCheckPassed(data.GameState, c, new List<AvailableActionModel>(), null)
                    )
                )
            )
            {
                return 1; // Yes.
            }

            return 0; // No.
        }

        /// <summary> Standard behaviour for stealth credit providers: useful if no unique copy is installed yet and some card requires stealth credits. </summary>
        private bool GuideStandard_IsStealthCreditCardUseful(CardSpecificHintData data)
        {
            if (IsUniqueCopyAlreadyInstalled(data.GameState, data.ThisCard))
            {
                return false;
            }

            // Looks at installed cards, the playable grip and the stack. Any single card needing
            // stealth credits is enough to make this card useful.
            var bestInstallOrRezPointCredit = data.GameState.GetInstalledRunnerCards()
                .Concat(data.GameState.GetGripForPlayOrInstall())
                .Concat(data.GameState.Stack)
                .Any(c => IsCardWhichRequiresStealthCredits(data.GameState, c));

            return bestInstallOrRezPointCredit;
        }

        /// <summary> Standard behaviour for replacing an action: only when no event was played this turn and Touchstone is kept in hand, if both actions can probably be paid for. </summary>
        private bool GuideStandard_IsNewActionDecentWithoutEventsPlayed(ActionReplacementHintData data)
        {
            // Both conditions must hold: no event record this turn, and a cached worth-keeping
            // card titled Touchstone. Otherwise the replacement is refused without checking
            // affordability.
            if (data.GameState.TurnHistory.None<EventOpRecord>(eor => eor.EventOpCardInfo.Type == CardType.Event))
            {
                if (RunnerCachedCardsInHandWorthKeeping.Any(c => c.Info.Title == "Touchstone"))
                {
                    return CanProbablyPayForBoth(data.GameState, data.NewActionModel, data.OldActionModel, PlayerSide.Runner);
                }
            }

            return false;
        }

        /// <summary> Standard behaviour for deciding whether to play better stack actions first, based on the other cards in the grip. </summary>
        private bool GuideStandard_ShouldPlayBetterStackActionsFirst(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // This baselines based on cards in hand worth keeping alone, and does not cache the probable card yet, so discards/draws will break this.
            return HasMoreCardsThanCachedWorthKeeping(data.GameState, data.GameState.GetGripForRevealOrTrash().Where(c => c != data.ThisCard).ToList());
        }

        /// <summary> Standard behaviour for selecting the trigger when the grip holds more cards than those cached as worth keeping. </summary>
        private PlayerActionType GuideStandard_DecideTriggerOrPass(CardSpecificAvailableActionsHintData data)
        {
            var sipaProbableBestShort = HasMoreCardsThanCachedWorthKeeping(data.GameState, data.GameState.GetGripForRevealOrTrash());
            return sipaProbableBestShort ? PlayerActionType.SelectTrigger : PlayerActionType.PassPriority;
        }

        /// <summary> Standard behaviour for choosing the best card for the Runner to trash. </summary>
        private CardInstance GuideStandard_GetBestRunnerTrashChoice(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Runner, false, ChooseCardsRequestReason.None, false);
        }

        /// <summary>
        /// Decides whether more cards are being considered than the cached cards in hand worth keeping.
        /// </summary>
        /// <param name="gameState">The current game state.</param>
        /// <param name="cardsToConsider">The cards to compare against the cached cards worth keeping.</param>
        private bool HasMoreCardsThanCachedWorthKeeping(CGameState gameState, List<CardInstance> cardsToConsider)
        {
            // This baselines based on cards in hand worth keeping alone, and does not cache the probable card yet, so discards/draws will break this.
            if (RunnerCachedCardsInHandWorthKeeping.Count < cardsToConsider.Count()) // We're considering for playing an additional event.
            {
                return true;
            }

            return false;
        }

        /// <summary> Standard behaviour for valuing run assistance on the given server. </summary>
        private double GuideStandard_ShouldPlayForRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            var probableBestShort = GetCardWhoseAbilityIsProbableAdditionalRunAssistanceOrNull(data.GameState, data.Server, null);

            // A null result also lands here, because the null-conditional gives null, which never
            // equals the server. So "no candidate" and "candidate for another server" both score
            // 0.
            if (probableBestShort?.Server != data.Server)
            {
                return 0;
            }

            return RunnerStrategyParameters.SipaRunAssistance;
        }

        /// <summary> Standard behaviour for playing basic run assistance if there is a probable target on the current server. </summary>
        private bool GuideStandard_ShouldPlayBasicRunAssistance(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return GetCardWhoseAbilityIsProbableAdditionalRunAssistanceOrNull(data.GameState, data.GameState.CurrentServer, null) != null;
        }

        /// <summary> Standard behaviour for playing basic run assistance unless its probable target is unknown to the Runner. </summary>
        private bool GuideStandard_ShouldPlayBasicRunAssistanceIfKnown(CardSpecificAvailableActionsHintData data)
        {
            var probableBestShort = GetCardWhoseAbilityIsProbableAdditionalRunAssistanceOrNull(data.GameState, data.GameState.CurrentServer, null);
            // Having no candidate counts as a reason to play. Only a candidate the Runner cannot
            // see yet blocks it.
            return probableBestShort == null || IsCardKnownToRunner(probableBestShort);
        }

        /// <summary> Standard behaviour for choosing the best run assistance target from the given cards, defaulting to the first card. </summary>
        private CardInstance GuideStandard_GetBestRunAssistanceCard(CardChoiceForAbilityHintData data)
        {
            // CardInstances must not be empty. Indexing the first element of an empty list throws.
            return GetCardWhoseAbilityIsProbableAdditionalRunAssistanceOrNull(data.GameState, data.GameState.CurrentServer, data.CardInstances) ?? data.CardInstances[0];
        }

        /// <summary>
        /// Finds an ice whose threat exceeds that of the ice currently faced on the target server, preferring upcoming ice among the given cards.
        /// </summary>
        /// <param name="gameState">The current game state.</param>
        /// <param name="targetServer">The server trying to be boosted.</param>
        /// <param name="cardInstances">The candidate cards; defaults to all other installed ice.</param>
        private CardInstance GetCardWhoseAbilityIsProbableAdditionalRunAssistanceOrNull(CGameState gameState, Server targetServer, [CanBeNull] List<CardInstance> cardInstances = null)
        {
            if (targetServer == null)
            {
                return null;
            }

            CardInstance toCheckIce = null;
            // While the rez window of an approach is open, the ice checked is the last entry of
            // the server's Ice list.
            if (gameState.RunState == RunState.ApproachIce_Window_RezIce)
            {
                if (targetServer.Ice.Count < 1)
                {
                    return null;
                }
                // Collects ice passed after a record that all its subroutines were broken while it
                // was outermost. If any exists, this run has already moved past the outer ice and
                // no assistance is proposed.
                var passedIcesInThisRun = gameState.TurnHistory
                    .Where<IcePassedRecord>(ipr =>
                        gameState.TurnHistory.Any<AllSubroutinesBrokenRecord>(
                            asbr => asbr.Ice == ipr.Ice &&
                                    asbr.WasOutermost &&
                                    asbr.Timestamp < ipr.Timestamp
                            )
                        )
                    .ToList();
                if (passedIcesInThisRun.Count > 0)
                {
                    return null;
                }
                toCheckIce = targetServer.Ice[targetServer.Ice.Count - 1];
            }
            else
            {
                var iriInThisRun = gameState.IceRemainingInRun;
                // IceRemainingInRun must be between 1 and the server's ice count. For example,
                // with 3 ice and 2 remaining, the checked ice is Ice[1]. A value of 0 or above the
                // count yields null.
                if (targetServer.Ice.Count >= iriInThisRun && iriInThisRun > 0)
                {
                    toCheckIce = targetServer.Ice[iriInThisRun - 1];
                }
                else
                {
                    return null;
                }
            }

            if (cardInstances == null)
            {
                // By default the candidates are all installed ice other than the one being
                // checked, on any server.
                cardInstances = gameState.GetInstalledCards()
                    .Where(c => c.IsIce && c != toCheckIce)
                    .ToList();
            }

            var targetIceThreat = GetIceThreatScore(gameState, toCheckIce);
            var upcomingIces = GetUpcomingIceCards(gameState);
            // When no upcoming ice is known, the other ice on the target server stands in as
            // upcoming.
            if (upcomingIces.Count < 1)
            {
                upcomingIces = targetServer.Ice.Where(c => c != toCheckIce).ToList();
            }
            // Only upcoming ice that is also a candidate is ranked. The highest threat score goes
            // first.
            var bestAdditionalRunAssistanceIceOrNot = upcomingIces
                .Intersect(cardInstances)
                .OrderByDescending(c => GetIceThreatScore(gameState, c))
                .FirstOrDefault();
            // The threat score must be strictly higher than the checked ice's score. Equal threat
            // does not count as assistance.
            if (bestAdditionalRunAssistanceIceOrNot != null &&
                GetIceThreatScore(gameState, bestAdditionalRunAssistanceIceOrNot) > targetIceThreat)
            {
                return bestAdditionalRunAssistanceIceOrNot;
            }

            // Second chance: the highest-threat ice on the target server. It must also be a
            // candidate and strictly out-threaten the checked ice.
            var additionalIce = GetHighestThreatScoreIce(gameState, -1, targetServer.Ice);
            if (additionalIce != null && cardInstances.Contains(additionalIce) && GetIceThreatScore(gameState, additionalIce) > targetIceThreat)
            {
                return additionalIce;
            }

            return null;
        }
        /// <summary> Standard behaviour for deciding whether targeting an ice is the best action this turn: its server must have the most projected successful runs and the ice the highest threat there. </summary>
        private bool GuideStandard_IsAccessOrBoostTheoreticallyBestActionThisTurn(AvailableActionsActionSpecificForPurposesHintData data)
        {
            var targetCard = data.AvailableAction.Card2;
            if (targetCard == null)
            {
                return false;
            }

            var targetServer = targetCard.Server;
            if (targetServer == null)
            {
                return false;
            }

            // Every ice on the target server must be known to the Runner, and the cache must
            // consider a run there possible.
            if (targetServer.Ice.Any(c => !IsCardKnownToRunner(c)) || !IsCachedRunPossibleForServer(data.GameState, targetServer))
            {
                return false;
            }

            var iceServers = data.GameState.Servers.Where(s => s.Ice.Count > 0).ToList();
            // The running maximum starts at 1, so the target server needs at least one projected
            // successful run. If every server projects 0, the target's 0 never equals 1 and the
            // answer is false.
            var highestRunBoostForAnyServer = 1;
            var runBoostForCurrentServer = 0;
            foreach (var server in iceServers)
            {
                var projectedSuccessfulRunsWithInitialServerOrNull =
                    mStrategyStateCache.GetSuccessfulRunsWithInitialServer(server);

                if (server == targetServer)
                {
                    runBoostForCurrentServer = projectedSuccessfulRunsWithInitialServerOrNull;
                }

                if (projectedSuccessfulRunsWithInitialServerOrNull > highestRunBoostForAnyServer)
                {
                    highestRunBoostForAnyServer = projectedSuccessfulRunsWithInitialServerOrNull;
                }
            }

            // Ties for the highest projection are accepted.
            if (runBoostForCurrentServer == highestRunBoostForAnyServer)
            {
                var targetNoSubPointTotal = GetIceThreatScore(data.GameState, targetCard);

                // Another ice on the same server with a strictly higher threat score rejects the
                // target. Equal scores still allow it.
                foreach (var ice in targetServer.Ice.Where(i => i != targetCard))
                {
                    var iceNoSubPointTotal = GetIceThreatScore(data.GameState, ice);

                    if (iceNoSubPointTotal > targetNoSubPointTotal)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary> Standard behaviour for buying a potential run unless a unique copy is already installed or a remote server probably holds an agenda. </summary>
        private bool GuideStandard_ShouldBuyPotentialRunIfHelpful(CardSpecificHintData data)
        {
            return !IsUniqueCopyAlreadyInstalled(data.GameState, data.ThisCard) &&
                   ShouldBuyPotentialBoostRunIfHelpful(data.GameState);
        }

        private bool GuideStandard_ShouldBuyPotentialRunIfHelpfulForAction(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return ShouldBuyPotentialBoostRunIfHelpful(data.GameState);
        }
        private bool ShouldBuyPotentialBoostRunIfHelpful(CGameState gameState)
        {
            // Buying is refused if any root card of a remote server has an agenda probability
            // above the threshold. A card with no agenda entry counts as not an agenda. With no
            // remote servers, the answer is true.
            return gameState.RemoteServers.None(
                s => s.Root.Any(
                    c =>
                        mRunnerAiKnowledgeStream.GetCardTypeProbabilities(c)
                            .TryGetValue(CardType.Agenda, out var p) &&
                        p > RunnerStrategyParameters.WordOnTheStreetAgendaProbabilityThreshold
                )
            );
        }
        /// <summary> Standard behaviour for using an icebreaker only on a known ice that is the same card. </summary>
        private bool GuideStandard_ShouldUseIcebreaker(IcebreakerIceHintData data)
        {
            // The icebreaker card and the ice card must be the same instance, and that card must
            // be known to the Runner.
            return IsCardKnownToRunner(data.IceCard) && data.IcebreakerCard == data.IceCard;
        }

        /// <summary> Standard behaviour for choosing the best card for the Corporation to trash, preferring heap cards with a single copy in the heap. </summary>
        private CardInstance GuideStandard_GetBestCorpTrashChoicePreferringSingleHeapCopies(CardChoiceForAbilityHintData data)
        {
            var cards = data.CardInstances;
            // Only the first card's zone is checked. When it is the heap, the choice narrows to
            // titles with exactly one copy in the heap. If none qualify, all cards stay in play.
            if (data.CardInstances.FirstOrDefault()?.Zone == CardInstanceZoneType.Heap)
            {
                var newCards = data.CardInstances
                    .Where(c => data.GameState.Heap.Count(hc => hc.Info.Title == c.Info.Title) == 1)
                    .ToList();
                if (newCards.Count > 0)
                {
                    cards = newCards;
                }
            }
            return GetBestTrashChoice(data.GameState, cards, PlayerSide.Corporation, false, ChooseCardsRequestReason.None, false);
        }

        /// <summary> Standard behaviour for choosing the best install from Archives, then from HQ, otherwise passing priority. </summary>
        private AvailableActionModel GuideStandard_GetBestInstallFromArchivesOrHQ(AvailableActionsHintData data)
        {
            var bestInstallArchives = GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels, CardInstanceZoneType.Archives, false);
            if (bestInstallArchives != null)
            {
                return bestInstallArchives;
            }

            var bestInstallHQ = GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels, CardInstanceZoneType.HQ, false);
            if (bestInstallHQ != null)
            {
                return bestInstallHQ;
            }

            // This assumes a pass-priority action is always offered. First throws if there is
            // none.
            return data.AvailableActionModels.First(aam => aam.Type == PlayerActionType.PassPriority);
        }

        /// <summary> Standard behaviour for Sleipnir's choice between its draw and shuffle options. </summary>
        private int GuideStandard_DecideSleipnirOption(SimpleChoiceForAbilityHintData data)
        {
            // The choice depends on the first character of the first option's text. A return of 1
            // picks the second option, and 0 keeps the first. Any other leading character throws.
            if (data.SimpleOptions[0].Item2[0] == 'D')
            {
                if (!IsDrawEffectHelpfulRightNow(data.GameState, PlayerSide.Corporation, 1, 0, 0))
                {
                    return 1;
                }

                return 0;
            }

            if (data.SimpleOptions[0].Item2[0] == 'S')
            {
                if (GetBestCardToCrudelyMoveFromArchivesToRnD(data.GameState) == null)
                {
                    return 1;
                }
                return 0;
            }

            throw new NotImplementedException("Sleipnir has another subroutine somehow?");
        }

        /// <summary> Standard behaviour for choosing the card to move into R&amp;D, defaulting to the first card. </summary>
        private CardInstance GuideStandard_GetBestCardToMoveFromArchivesToRnD(CardChoiceForAbilityHintData data)
        {
            // Falls back to the first offered card when the preferred card is not among them.
            // CardInstances must therefore not be empty.
            return data.CardInstances.FirstOrDefault(c => c == GetBestCardToCrudelyMoveFromArchivesToRnD(data.GameState)) ?? data.CardInstances.First();
        }

        /// <summary> Finds the best card to move into R&amp;D, looking at Archives first, then HQ, then Archives again with relaxed criteria. </summary>
        private CardInstance GetBestCardToCrudelyMoveFromArchivesToRnD(CGameState gameState)
        {
            // The order matters: Archives under the strict criteria, then HQ, then Archives again
            // with the relaxed criteria. So a relaxed Archives pick never beats a qualifying HQ
            // card.
            var bestCard = GetBestCardToMoveFromArchivesToRnDOrNull(gameState, gameState.Archives.Discard, true);
            if (bestCard != null)
            {
                return bestCard;
            }

            var toConsiderAccessingAndPossiblyDiscarding = gameState.HQ.Hand;
            var bestCardAcrossFacedownBothSidesOrThreatValue =
                GetBestCardsToMoveFromHQToRnD(gameState, toConsiderAccessingAndPossiblyDiscarding, true, 0, 1).FirstOrDefault();
            if (bestCardAcrossFacedownBothSidesOrThreatValue != null)
            {
                return bestCardAcrossFacedownBothSidesOrThreatValue;
            }

            var postSwapValueBestCard = GetBestCardToMoveFromArchivesToRnDOrNull(gameState, gameState.Archives.Discard, false);
            if (postSwapValueBestCard != null)
            {
                return postSwapValueBestCard;
            }

            return null;
        }
        private int GuideStandard_GetShuffleWeightByThreatLevel(CardSpecificHintData data)
        {
            var currentThreatLevel = data.GameState.GetThreatLevel();

            // The threshold is strict. Above it the weight is 5, and at or below it the weight is
            // 1.
            if (currentThreatLevel > CorpStrategyParameters.SleipnirThreatThreshold)
            {
                return 5;
            }

            return 1;
        }

        private int GuideStandard_DecideOptionByThreatLevel(SimpleChoiceForAbilityHintData data)
        {
            var currentThreatLevel = data.GameState.GetThreatLevel();
            // Above the same strict threshold the first option (0) is chosen, otherwise the
            // second.
            if (currentThreatLevel > CorpStrategyParameters.SleipnirThreatThreshold)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Get the rezzed ice whose additional rez costs do not increase the credit cost.
        /// </summary>
        /// <returns>Ordered by utility descending.</returns>
        internal List<CardInstance> GetStealthCreditCards(CGameState gameState)
        {
            // With no rezzed ice, an empty list is returned rather than null.
            var stealthPointCreditCardInstances = gameState.GetRezzedIce();
            if (stealthPointCreditCardInstances.Count == 0)
            {
                return new List<CardInstance>();
            }
            var unpayableCardInstances = new List<CardInstance>();
            foreach (var stealthCreditCard in stealthPointCreditCardInstances)
            {
                // A null set of additional costs counts as having no credit cost. Any single cost
                // with positive credits excludes the ice.
                var stealthCreditCardAdditionalCosts = gameState.GetAdditionalCosts(stealthCreditCard, stealthCreditCard.Server, SpendingType.Rez);
                var additionalCostPayCheckFailed = false;
                if (stealthCreditCardAdditionalCosts != null)
                {
                    foreach (var stealthCreditCardAdditionalCost in stealthCreditCardAdditionalCosts)
                    {
                        if (stealthCreditCardAdditionalCost.Costs_New.Credits > 0)
                        {
                            additionalCostPayCheckFailed = true;
                            break;
                        }
                    }
                }

                if (!additionalCostPayCheckFailed)
                {
                    unpayableCardInstances.Add(stealthCreditCard);
                }
            }
            // Ranks by printed cost first, then by threat score, and keeps at most two. For
            // example, with costs 5, 3 and 3, the cost-5 ice is kept plus whichever cost-3 ice has
            // the higher threat score.
            return unpayableCardInstances
                .Select(c => (Fact: c, FactRezCost: c.Info.Cost, FactThreatScore: GetIceThreatScore(gameState, c)))
                .OrderByDescending(c => c.FactRezCost)
                .ThenByDescending(c => c.FactThreatScore)
                .Take(2) // It's difficult to predict the value of several of these cards, when in practice either the most expensive or the most valuable stealth provider will be used.
                .Select(c => c.Fact)
                .ToList();
        }
    }
}
