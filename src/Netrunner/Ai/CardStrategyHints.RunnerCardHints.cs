/*
 * Runner-side AI hint callbacks that decide single choices when Netrunner cards are in play. Each
 * method takes a hint-data object carrying the game state and the offered actions, cards or
 * servers. It answers with one of: a yes/no on taking or replacing an action, a chosen card,
 * server or option index, a trigger-or-pass action type, or a double that adds to a server's run
 * potential. The methods lean on shared helpers of the partial class and on cached run planning
 * (RunPlanning, cached server potentials, click and tag changes), so their answers depend on
 * whatever those caches hold at the time.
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
        /// True only when all four local flags hold: the install costs at least 2 credits, the
        /// runner is over its draw limit, and the two flags below. The flags must be read by their
        /// expressions, not their names.
        /// </summary>
        private bool BoardersHint(ActionReplacementHintData data)
        {
            var installAction = data.GameState.GetInstallRunnerCardActionCost(data.OldAction);

            var doIHaveExtra2Credits = installAction.Credits >= 2;
            // True when the cached keep-worthy grip cards contain nothing other than the card of
            // the old action, including when that cache is empty.
            var doIHaveExtraCardWorthKeeping = !RunnerCachedCardsInHandWorthKeeping.Any(c => c != data.OldAction.Card1);
            var amIOverDrawn = GetCurrentOverDraw(data.GameState, PlayerSide.Runner) > 0;
            // Negated, so this flag is true when IsSufficientEconomy reports the runner's economy
            // as not sufficient.
            var doIHaveEnoughEconomy = !IsSufficientEconomy(data.GameState, PlayerSide.Runner, true);

            return doIHaveExtra2Credits && doIHaveExtraCardWorthKeeping && amIOverDrawn && doIHaveEnoughEconomy;
        }

        /// <summary>
        /// Chooses one install, or passes priority, among the offered actions, ranking grip cards
        /// by GetGripPriorities.
        /// </summary>
        private AvailableActionModel ChaosTheoriesHint(AvailableActionsHintData data)
        {
            return GetBestRunnerInstallOrPassPriority(data.GameState, data.AvailableActionModels, GetGripPriorities(data.GameState));
        }

        private double CharmOffensiveRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // Counts only for Archives, and only when the runner knows its protection. The value
            // is the highest printed cost from GetBestKnownCostInArchives times a per-cost factor;
            // a best cost of 5 yields 5 times CharmOffensivePotentialPerPrintedCost.
            if (data.Server is Archives && IsServerProtectionKnownToRunner(data.GameState.Archives))
                return GetBestKnownCostInArchives(data.GameState) * RunnerStrategyParameters.CharmOffensivePotentialPerPrintedCost;

            return 0;
        }

        private CardInstance ChooseTrashForCharmOffensive(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Runner);
        }

        /// <summary>
        /// True only when the source card is playable from the grip, the target's title is not
        /// among the Archives titles the runner knows, and another rezzed trashable installed card
        /// shares the target's title.
        /// </summary>
        private bool ChooseTrashForEarfetch(TargetCardHintData data)
        {
            return data.GameState.GetGripForPlayOrInstall().Contains(data.SourceCard) &&
                   !GetRezzedOrScoredCorpCardTitlesInArchives(data.GameState).Contains(data.TargetCard.Info.Title) &&
                   GetRezzedOrScoredCorpCards(data.GameState).Any(c =>
                       c != data.TargetCard && c.Info.Title == data.TargetCard.Info.Title);
        }

        /// <summary>
        /// Keeps installed corp cards that are rezzed and carry no CannotTrashState effect; both
        /// the Earfetch and Archives-cost helpers match titles against this list.
        /// </summary>
        internal static List<CardInstance> GetRezzedOrScoredCorpCards(CGameState gameState)
        {
            return gameState.GetInstalledCorpCards()
                .Where(ic => ic.IsRezzed && !ic.StateEffects.Any(s => s is CannotTrashState)).ToList();
        }

        /// <summary>
        /// Lists the titles of every Archives card the runner knows, with no rezzed check, so
        /// duplicate titles stay in the list.
        /// </summary>
        private List<string> GetRezzedOrScoredCorpCardTitlesInArchives(CGameState gameState)
        {
            return gameState.Archives.GetCardsInServer().Where(ac => IsCardKnownToRunner(ac))
                .Select(c => c.Info.Title).ToList();
        }

        /// <summary>
        /// Example: rezzed cards titled A (cost 3) and B (cost 5), with only A known in Archives,
        /// gives 3. The empty check is needed because LINQ Max throws on an empty int sequence.
        /// </summary>
        private int GetBestKnownCostInArchives(CGameState gameState)
        {
            var rezzedCards = GetRezzedOrScoredCorpCards(gameState);
            var knownCardNamesInArchives = GetRezzedOrScoredCorpCardTitlesInArchives(gameState);
            var candidateRezzedCards = rezzedCards.Where(rt => knownCardNamesInArchives.Contains(rt.Info.Title))
                .Select(c => c.Info.Cost).ToList();
            if (candidateRezzedCards.Count == 0) return 0;

            return candidateRezzedCards.Max();
        }

        private double EnterTheMorassRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // Starts at -1 and adds ShredRunAssistance per card in the server root. A server with
            // 2 root cards gives -1 + 2 × ShredRunAssistance, and an empty root gives -1.
            return -1d + RunnerStrategyParameters.ShredRunAssistance * data.Server.Root.Count;
        }

        private int EnterTheMorassAccessChosenNthLowestCost(SimpleChoiceForAbilityHintData data)
        {
            // The chosen option index comes from the shared corp simple-index helper, which is
            // scoped to the current run.
            return GetBestCorpSimpleIndexUntilEndOfRun(data.GameState);
        }

        // Bling:
        // 1. don't install unless it's useful
        private bool EstablishFootholdHint(ActionReplacementHintData data)
        {
            // Refuses when the runner has 2 or fewer clicks left, unless it is the corporation's
            // turn. It also refuses any install that costs credits, and otherwise allows the
            // install only if no card titled Bling is in the rig.
            if (data.GameState.GetRemainingClicks(PlayerSide.Runner) <= 2 &&
                GetPlayerTurn(data.GameState) != PlayerSide.Corporation) return false;
            if (data.GameState.GetActionCosts(data.OldAction, SpendingType.Install).Credits != 0) return false;
            return data.GameState.Rig.None(c => c.Info.Title == "Bling");
        }

        private PlayerActionType FourNPlusHint(CardSpecificAvailableActionsHintData data)
        {
            // With a non-empty stack, it passes only on the runner's own turn once no clicks
            // remain; otherwise it selects the trigger. With an empty stack it always passes.
            if (data.GameState.Stack.Count > 0)
                return GetPlayerTurn(data.GameState) == PlayerSide.Runner &&
                       data.GameState.GetRemainingClicks(PlayerSide.Runner) < 1
                    ? PlayerActionType.PassPriority
                    : PlayerActionType.SelectTrigger;

            return PlayerActionType.PassPriority;
        }

        // Friday Night Firefight
        // Seriously consider using virus counters before doing something dumb like this
        private bool FridayNightFirefight1Hint(CardSpecificHintData data)
        {
            // Allows the effect when run potential is not high, or when this card holds no virus
            // counters.
            return !IsRunPotentialHigh() || data.ThisCard.VirusCounters < 1;
        }

        private bool FridayNightFirefight2Hint(ActionReplacementHintData data)
        {
            return !IsRunPotentialHigh();
        }

        private List<CardInstance> GrubberHint(CardChoiceForAbilityHintData data)
        {
            // Default bounds are 0 to at most 3 (fewer if HQ holds less). They are replaced by the
            // bounds of the live ChooseCardsRequest when one is pending.
            var overDrawNumberMin = 0;
            var overDrawNumberMax = Math.Min(3, data.GameState.HQ.Hand.Count);
            if (data.GameState.HACK_GetGameSession()
                    .GetCurrentRequest() is ChooseCardsRequest r)
            {
                overDrawNumberMin = r.MinToChoose;
                overDrawNumberMax = r.MaxToChoose;
            }

            // Converts the keep bounds into discard bounds. For a hand of 5 with bounds 0..3, the
            // discard range is 2..5.
            var discardNumberMin = data.GameState.HQ.Hand.Count - overDrawNumberMax;
            var discardNumberMax = data.GameState.HQ.Hand.Count - overDrawNumberMin;

            // Cards that the Archives-to-HQ ranking picks within the discard range are treated as
            // discards. The result is the remaining offered cards in their original order.
            var optimalCardsToDiscard = GetBestCardsToMoveFromArchivesToHQ(data.GameState, data.CardInstances,
                discardNumberMin, discardNumberMax);
            var optimalCardsToKeep = new List<CardInstance>();
            foreach (var c in data.CardInstances)
                if (!optimalCardsToDiscard.Contains(c))
                    optimalCardsToKeep.Add(c);

            return optimalCardsToKeep;
        }

        private List<AvailableActionModel> GuardManufacturersAdvanceHröffzheim(AvailableActionsHintData data)
        {
            // Multi-install counterpart of the single-install choice, ranking grip cards by
            // GetGripPriorities.
            return GetBestRunnerInstallsAndOrPassPriority(data.GameState, data.AvailableActionModels,
                GetGripPriorities(data.GameState));
        }

        private double CleanGetawayRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // Looks at the planned run server in RunPlanning, not data.Server. It gives the fixed
            // bonus whenever the runner knows that server's protection.
            if (!IsServerProtectionKnownToRunner(RunPlanning.Server)) return 0;

            return RunnerStrategyParameters.CleanGetawayAdditionalRunPotential;
        }

        private int MeatCubeHostPief(CardSpecificHintData data)
        {
            // Returns 6 when some server without ice is run-possible according to the run cache;
            // otherwise it returns 0.
            if (!data.GameState.Servers.Any(s =>
                    s.Ice.Count == 0 && IsCachedRunPossibleForServer(data.GameState, s)))
                return 0;
            return 6;
        }

        private Server MockingbirdHostTarget(ServerChoiceForAbilityHintData data)
        {
            // Takes the run-possible server with the highest cached potential, using 0 when none
            // is cached. OrderByDescending is stable, so ties keep the input order. When no server
            // qualifies, it falls back to the planned run server.
            return data.Servers.Where(s => IsCachedRunPossibleForServer(data.GameState, s))
                .OrderByDescending(s => GetCachedServerPotentialOrFallback(s, 0)).FirstOrDefault() ??
                   RunPlanning.Server;
        }

        // Muertos Gang Member:
        // Careful and differentiate with real artist
        private bool MuertosGangMemberHint(CardSpecificHintData data)
        {
            // Delegates entirely to the draw-usefulness check with the fixed arguments 4 and 2.
            return IsDrawEffectHelpfulRightNow(data.GameState, PlayerSide.Runner, 4, 2);
        }

        // Muertos Gang Member:
        // Careful and differentiate with real artist (could in theory be earlier)
        private bool MuertosGangMemberLateHint(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // && binds tighter than ||. The result is true either for card economy with overdraw
            // plus 2 still below the maximum (overdraw 1, max 4: 3 < 4), or for tag removal with
            // more than one tag over the maximum.
            return data.ForPurposes.Contains(For.CardEconomy) &&
                   GetCurrentOverDraw(data.GameState, PlayerSide.Runner) + 2 <
                   GetMaxOverDraw(data.GameState, PlayerSide.Runner) ||
                   data.ForPurposes.Contains(For.RemoveTags) && GetTagsOverMax(data.GameState) > 1;
        }

        // Muertos Gang Member:
        // Careful and differentiate with real artist
        private int MuertosGangMemberChoice(SimpleChoiceForAbilityHintData data)
        {
            // Picks option 1 when more than one tag is over the maximum, else option 0.
            if (GetTagsOverMax(data.GameState) > 1)
                return 1;
            return 0;
        }

        private double PerceivedStrength(CardSpecificServerHintData data)
        {
            // Only HQ scores. The base value depends on whether the runner identity is Criminal,
            // and each Maintenance Access in the heap cuts a fixed fraction. Base 10 with loss
            // 0.25 and 2 copies gives 10 × (1 − 0.5) = 5.
            if (!(data.Server is HQ))
                return 0;

            return (data.GameState.RunnerId.Info.Faction == Faction.Criminal
                       ? CorpStrategyParameters.MaintenanceAccessCriminalBackdoor
                       : CorpStrategyParameters.MaintenanceAccessDefaultBackdoor) *
                   (1 - CorpStrategyParameters.MaintenanceAccessLossPerCopyInHeap *
                       data.GameState.Heap.Count(c => c.Info.Title == "Maintenance Access"));
        }

        private double MaintenanceAccessRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // A flat bonus for HQ, and 0 for any other server.
            if (data.Server is not HQ) return 0;
            return RunnerStrategyParameters.MaintenanceAccessRunAssistance;
        }

        private bool ReactiveConsoleHint(ActionReplacementHintData data)
        {
            // All checks must pass: the old action targets HQ, the corp has at least 3 credits,
            // and the runner knows HQ's protection.
            if (data.OldAction.Server is not HQ) return false;
            if (data.GameState.CorpCredits < 3) return false;
            if (!IsServerProtectionKnownToRunner(data.GameState.HQ)) return false;
            // Click budget: cached click change plus remaining clicks, minus cached tag change,
            // tags over the maximum and 1. For example, 0 + 3 − 1 − 0 − 1 = 1. This budget must
            // not fall below the click cost of shaking a tag.
            if (GetCachedRunnerClickChangeOrFallback(data.GameState.HQ, 0) +
                data.GameState.GetRemainingClicks(PlayerSide.Runner) -
                GetCachedTagChangeOrFallback(data.GameState.HQ, 0) - GetTagsOverMax(data.GameState) - 1 <
                data.GameState.GetShakeTagCosts().Clicks) return false;

            return true;
        }

        // Dé tente
        // Explore whether and when this is worth it
        private double DetenteRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // Uses reference comparison with the state's HQ. The bonus applies only before HQ has
            // been run successfully this turn.
            if (data.Server != data.GameState.HQ || HasServerBeenSuccessfullyRunThisTurn(data.GameState, data.Server))
                return 0;

            return RunnerStrategyParameters.DetenteAdditionalPotentialFirstRun;
        }

        private bool PP1Hint(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // True when the purposes include additional run potential, or when available memory is
            // 2 or less.
            return data.ForPurposes.Contains(For.AdditionalRunPotential) ||
                   !(GetAvailableMemory(data.GameState, data.ThisCard) > 2);
        }

        // Patron
        // Consider whether agenda is to be placed on concrete servers or in general
        // Consider counting rezzed ice protecting HQ
        private bool PatronHint(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Hosted agendas count as certain, and each HQ card adds its agenda probability from
            // the knowledge stream.
            var numberOfAgendasOnPatron =
                (float)data.ThisCard.HostChildren.Count(c => c.Info.Type == CardType.Agenda);
            float numberOfAgendasInHand = 0;
            foreach (var c in data.GameState.HQ.Hand)
            {
                var cardProbabilities = mRunnerAiKnowledgeStream.GetCardTypeProbabilities(c);
                if (cardProbabilities.ContainsKey(CardType.Agenda))
                    numberOfAgendasInHand += cardProbabilities[CardType.Agenda];
            }

            // Example: 1 hosted agenda plus 0.5 expected, with 3 cards in HQ, gives 1.5 / (2 + 3)
            // = 0.3.
            var hqProbabilityFloat = (numberOfAgendasOnPatron + numberOfAgendasInHand) /
                                     (2 + data.GameState.HQ.Hand.Count);

            // On the corporation's active turn the threshold becomes −0.33, so any non-negative
            // ratio passes. Otherwise 0.3 from the example above fails the 0.33 bar.
            var overAllModifier = data.GameState.GetActivePlayer() == PlayerSide.Corporation ? -1 : 1;
            return hqProbabilityFloat >= 0.33 * overAllModifier;
        }

        // Patron
        // Consider whether agenda is to be placed on concrete servers or in general
        // Consider counting rezzed ice protecting HQ
        private List<CardInstance> PatronChoice(CardChoiceForAbilityHintData data)
        {
            // Returns exactly two cards and expects at least two to be offered. The corporation
            // branch picks greedily by the Archives-to-HQ ranking and removes each pick, so the
            // second pick is a different card.
            if (data.GameState.GetActivePlayer() == PlayerSide.Corporation)
            {
                var corpCardsWithOptimalCardsToAdd = new List<CardInstance>();
                var corpCardsToConsider = new List<CardInstance>(data.CardInstances);
                while (corpCardsWithOptimalCardsToAdd.Count < 2)
                {
                    var corpCardToAdd = GetBestCardToMoveFromArchivesToHQ(data.GameState, corpCardsToConsider);
                    corpCardsWithOptimalCardsToAdd.Add(corpCardToAdd);
                    corpCardsToConsider.Remove(corpCardToAdd);
                }

                return corpCardsWithOptimalCardsToAdd;
            }
            else
            {
                var corpCardsWithOptimalCardsToAdd = new List<CardInstance>();
                var corpCardsToConsider = new List<CardInstance>(data.CardInstances);
                while (corpCardsWithOptimalCardsToAdd.Count < 2)
                {
                    // Prefers the first remaining agenda; when none remains it takes the first
                    // remaining card.
                    var corpCardToAdd =
                        corpCardsToConsider.FirstOrDefault(c => c.Info.Type == CardType.Agenda) ??
                        corpCardsToConsider
                            [0];
                    corpCardsWithOptimalCardsToAdd.Add(corpCardToAdd);
                    corpCardsToConsider.Remove(corpCardToAdd);
                }

                return corpCardsWithOptimalCardsToAdd;
            }
        }

        private bool PelangoBonusHint(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Requires that some trash target is worth it, plus either a run on HQ being possible
            // according to the run cache or the action costing no click.
            return (IsCachedRunPossibleForServer(data.GameState, data.GameState.HQ) ||
                    IsClicklessAction(data.GameState, data.AvailableActionModel)) &&
                   HasSomethingValuableToTrash(data.GameState);
        }

        private PlayerActionType PelangoHint(CardSpecificAvailableActionsHintData data)
        {
            // Fires the trigger only when a worthwhile trash target exists.
            return HasSomethingValuableToTrash(data.GameState)
                ? PlayerActionType.SelectTrigger
                : PlayerActionType.PassPriority;
        }

        private CardInstance PelangoChoiceHint(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Runner);
        }

        private bool HasSomethingValuableToTrash(CGameState gameState)
        {
            var rezzedScoredCorpCards = gameState.GetInstalledCorpCards().Where(c =>
            {
                if (!c.IsRezzed) return false;
                // A rezzed card qualifies at printed cost 4 or more, or when it has any additional
                // rez cost.
                if (c.Info.Cost >= 4) return true;
                // Additional costs may result in the card becoming valuable. For example, an additional cost to rez may push
                // an 2 cost ice over the edge of what we would pay.
                return gameState.GetAdditionalCosts(c, c.Server, SpendingType.Rez)?.Count > 0;
            }).ToList();
            return GetBestTrashChoiceOrNull(gameState, rezzedScoredCorpCards, PlayerSide.Runner) != null;
        }

        private double PriorityRequisition3RunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // A constant bonus that ignores which server is considered.
            return RunnerStrategyParameters.FransofiaWardRunAssistance;
        }

        private bool Remote(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // True while run potential is high and the planned run is not flagged as a tax run.
            return IsRunPotentialHigh() && !RunPlanning.IsRunToTax;
        }

        private AvailableActionModel RRGTraceAmplifierHint(AvailableActionsHintData data)
        {
            // Restricts the candidate cards to those of the offered InstallRunner actions instead
            // of grip priorities.
            return GetBestRunnerInstallOrPassPriority(data.GameState, data.AvailableActionModels,
                data.AvailableActions.Where(aa => aa.Type == PlayerActionType.InstallRunner).Select(aa => aa.Card1)
                    .ToList(), false);
        }

        private bool SkunkHint(TargetCardHintData data)
        {
            // Gives false unless the source card is active and the target is a program or
            // hardware.
            if (!data.SourceCard.IsActive || !data.TargetCard.IsProgramOrHardware) return false;

            var bestProgramOrHardwareToInstall =
                GetBestRunnerInstallOrPassPriority(data.GameState,
                    GetRunnerAvailableActionsForTargetServerCacheIfRelevant(data.GameState),
                    GetGripPriorities(data.GameState), false);
            // Null-conditional: if no install is chosen, the comparison of a null int? with the ID
            // is false.
            return (bestProgramOrHardwareToInstall?.Card1Id) == data.TargetCard.InstanceID;
        }

        internal static List<AvailableActionModel> GetRunnerAvailableActionsForTargetServerCacheIfRelevant(
            CGameState gameState)
        {
            // Passes true as the third argument of GetActionCosts when checking payability.
            var hackTreatAsRTA = true;
            // Builds one cost-ignoring install proposal per distinct program or hardware title,
            // using the first grip card with that title. It keeps the proposals the runner can pay
            // for and expands each into concrete action models through LegalActions.
            return gameState.GetGripForRevealOrTrash().Where(c =>
                c.Info.Type == CardType.Program || c.Info.Type == CardType.Hardware).Select(c => c.Info.Title).Distinct()
                .ToList().Select(title => new AvailableAction
                    { Type = PlayerActionType.InstallRunner, Card1 = gameState.GetGripForRevealOrTrash().First(c => c.Info.Title == title), IgnoreAllCosts = true })
                .Where(aa => gameState.CanPayCosts(aa.Card1, gameState.GetActionCosts(aa, SpendingType.Install, hackTreatAsRTA),
                    SpendingType.Install, PlayerSide.Runner))
                .ToList().SelectMany(proposedAction =>
                    LegalActions.ProcessProposedAction(PlayerSide.Runner, proposedAction, gameState)).ToList();
        }

        private double SkunkRunPotentialHint(CardSpecificAvailableActionsServerHintData data)
        {
            // Counts only for R&D whose protection is known. The factor multiplies how many
            // installs get chosen when capped by grip cards spare after breach and by the credits
            // usable to install the first installable grip card.
            if (data.Server is not RnD || !IsServerProtectionKnownToRunner(data.GameState.RnD)) return 0;
            return RunnerStrategyParameters.IlluminationExtraValueFromDiscount *
                   GetBestRunnerInstallsAndOrPassPriority(data.GameState, data.AvailableActionModels,
                           GetGripPriorities(data.GameState),
                           data.GameState.GripCountForRevealOrTrash - GetRequiredExtraCardsAtBreach(data.GameState, data.GameState.RnD),
                           data.GameState.GetTotalCreditsForExpenditure(PlayerSide.Runner, SpendingType.Install,
                               data.GameState.GetGripForPlayOrInstall().FirstOrDefault(c => c.RunnerInstallable)),
                           -1)
                       .Count;
        }

        private int RRGTraceAmplifierAdditionalZeroStrength(CardSpecificServerHintData data)
        {
            // Returns 0 with no installable grip card. Otherwise it takes the modified cost of the
            // top-priority installable card minus 1, floored at 0, so cost 3 gives 2 and cost 0
            // gives 0.
            if (data.GameState.GetGripForPlayOrInstall().Count(c => c.RunnerInstallable) <= 0) return 0;

            return Math.Max(
                data.GameState.GetModifiedBaseCreditCostForCard(GetGripPriorities(data.GameState)
                    .FirstOrDefault(c => c.RunnerInstallable)) - 1, 0);
        }

        private AvailableActionModel RRGScrambler1Hint(AvailableActionsHintData data)
        {
            // Declines to pick (null) when no grip cards are spare after the cards R&D's breach
            // requires.
            if (data.GameState.GripCountForRevealOrTrash - GetRequiredExtraCardsAtBreach(data.GameState, data.GameState.RnD) <= 0)
                return null;

            return GetBestRunnerInstallOrPassPriority(data.GameState, data.AvailableActionModels,
                GetGripPriorities(data.GameState));
        }

        private bool Sneakdoor5Hint(CardSpecificHintData data)
        {
            // Checks draw usefulness against the remaining clicks minus one.
            return IsDrawEffectHelpfulRightNow(data.GameState, PlayerSide.Runner,
                data.GameState.GetRemainingClicks(PlayerSide.Runner) - 1, 1);
        }

        /// <summary>
        /// Tries each candidate breaker on a session from CreateCopy and keeps the one with the
        /// lowest cost to break all known ice. Strict &lt; keeps the earlier candidate on ties.
        /// When none can break everything, it returns the first offered card.
        /// </summary>
        private CardInstance CliHextor5Hint(CardChoiceForAbilityHintData data)
        {
            var bestBreakerIDToHostOn = -1;
            var bestResultingCost = double.PositiveInfinity;

            foreach (var breakerID in data.CardInstances.Select(c => c.InstanceID).ToList())
            {
                var hypotheticalGameSession = data.GameState.HACK_GetGameSession().CreateCopy();

                hypotheticalGameSession.SubmitResponse(new ChooseCardsResponse
                    { ChosenCards = new List<int> { breakerID } }, true);

                var runnerIceList = GetRunnerPriorityKnownIceList(hypotheticalGameSession.GameState);
                
                // Reverses the runner-priority ice list before pricing a full break.
                runnerIceList.Reverse();
                
                var costs = GetCostsToFullyBreakOrNull(hypotheticalGameSession.GameState,
                    hypotheticalGameSession.GameState.GetInstanceFromId(breakerID), runnerIceList);

                if (costs != null)
                {
                    var costAsDouble = GetCostsAsDouble(costs.Value);
                    if (costAsDouble < bestResultingCost)
                    {
                        bestResultingCost = costAsDouble;
                        bestBreakerIDToHostOn = breakerID;
                    }
                }
            }

            if (bestBreakerIDToHostOn > -1)
                return data.CardInstances.First(c => c.InstanceID == bestBreakerIDToHostOn);
            return data.CardInstances[0];
        }

        private bool ServantHint(ActionReplacementHintData data)
        {
            // Only a click-costing Activate replacement is considered. With no cached purposes for
            // the planned server it agrees. It refuses when the planned action installs.
            if (data.NewAction.Type == PlayerActionType.Activate && data.NewAction.Ability.ActivationCost.Clicks > 0)
            {
                var bestRunPurposesOrNull = GetCachedServerRunActionPurposesOrNull(RunPlanning.Server);
                if (bestRunPurposesOrNull == null) return true;

                // Limitation: this is to figure out whether the to be discarded cards is irrelevant for the intended actions (irrespective of whether the actual check - potential vs current accesses, fulfills it)
                // Hack: basically assumes that all potential actions are the same.
                if (bestRunPurposesOrNull.Action.Type == PlayerActionType.InstallRunner) return false;
                // Otherwise it agrees only if the old action's card is among the program cards
                // judged best to discard for the new action's card.
                return GetBestCardsToDiscardWorthKeepingForCosts(data.GameState,
                    data.GameState.GetGripForRevealOrTrash().Where(c => c.Info.Type == CardType.Program).ToList(),
                    data.NewAction.Card1).Contains(data.OldAction.Card1);
            }

            return false;
        }

        private bool SubAudiolsHint2(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // True for action replacement, or for a zero-click activation when at least one card
            // is worth trashing for a click; && binds before ||.
            return data.ForPurposes.Contains(For.ActionReplacement) || data.AvailableAction.Ability.ActivationCost.Clicks == 0 &&
                GetCardWorthLetsTrashForClick(data.GameState, true).Count > 0;
        }

        private List<CardInstance> SubAudiolsChoice(CardChoiceForAbilityHintData data)
        {
            // Discard choice uses the same keep-worthiness ranking that ServantHint uses, keyed on
            // the ability's source card.
            return GetBestCardsToDiscardWorthKeepingForCosts(data.GameState, data.CardInstances,
                data.AbilityInvocationData.SourceCard);
        }
    }
}
