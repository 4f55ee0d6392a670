/*
 * Strategy hooks that answer specific card prompts for the AI, with one partial-class method per
 * card decision: picking actions, scoring servers, deciding whether to use an ability and choosing
 * cards. Most hooks read the game state and rank candidates with shared helpers such as
 * GetBestICEToRez, GetRankedCorpInstallOptions, GetCardProtectionValue and
 * GetBestScoreTrashKillResponseOrNull. Some evaluate a hypothetical: one briefly changes
 * CorpCredits and restores it, and another plays a trigger on a copied session so the live game is
 * untouched. Where a choice is forced, helpers fall back to the first candidate or a pass action.
 * Where nothing is forced, they return null, so callers must handle null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Cards;
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Picks among the offered actions: when installs are offered it ranks the cards to
        /// install, and otherwise it falls back to rezzing the best ICE or passing.
        /// </summary>
        private AvailableActionModel Operation_TestOneThousand_CHOOSEOPTION_CardHintHelper(AvailableActionsHintData data)
        {
            var availableActions = data.AvailableActionModels;
            // The distinct action types decide which branch runs; install is checked before rez.
            var options = availableActions.Select(a => a.Type).Distinct().ToList();
            var favouredSubtypes = new List<Subtype>();
            // Each upcoming unbroken subroutine of a given kind adds a preference: sentry and code
            // gate subtypes, or end-the-run certainties.
            if (IsUpcomingUnbrokenSubroutine(data.GameState, "sentry"))
            {
                favouredSubtypes.Add(Subtype.Sentry);
            }
            if (IsUpcomingUnbrokenSubroutine(data.GameState, "code gate"))
            {
                favouredSubtypes.Add(Subtype.CodeGate);
            }
            var certainties = new List<StrategySubroutineSelector.EtrCertainty>();
            if (IsUpcomingUnbrokenSubroutine(data.GameState, "end the run"))
            {
                certainties.AddRange(new []{ StrategySubroutineSelector.EtrCertainty.Definite, StrategySubroutineSelector.EtrCertainty.Uncertain });
            }

            // The synergy is built only when both a subtype and a certainty were found; otherwise
            // null is passed to GetBestICEToRez.
            var subroutineSynergy = favouredSubtypes.Any() && certainties.Any()
                ? new SubroutineSynergy(favouredSubtypes, certainties)
                : null;
            if (options.Contains(PlayerActionType.InstallCorp))
            {
                var installOptions = availableActions.Where(a => a.Type == PlayerActionType.InstallCorp).ToList();
                // Maps install actions to distinct card instances, dropping ids that resolve to no
                // card.
                var actionOptions = installOptions.Select(a => data.GameState.GetInstanceFromId(a.Card1Id)).Where(c => c != null).Distinct().ToList();

                if (actionOptions.Count > 0)
                {
                    // Orders by matching favoured subtypes, then by summed subroutine score at
                    // Definite certainty, then by printed cost. For example, a sentry with score 2
                    // beats a non-sentry with score 5 when sentries are favoured.
                    var orderedOptions = actionOptions.Select(card =>
                        {
                            var score = card.GetFinalSubroutineTextList().Sum(s => StrategySubroutineSelector.GetAggregateSubroutineScore(data.GameState,
                                s, StrategySubroutineSelector.EtrCertainty.Definite).Item1);
                            var synergyScore = favouredSubtypes.Count > 0 ? card.GetFinalSubtypes().Intersect(favouredSubtypes).Count() : 0;
                            return (card, score, synergyScore);
                        })
                        .OrderByDescending(x => x.synergyScore)
                        .ThenByDescending(x => x.score)
                        .ThenByDescending(x => x.card.Info.Cost).ToList();

                    var bestInstall = orderedOptions.First().card;
                    // With an upcoming rez subroutine, it builds hypothetical rez actions at two
                    // credits off. The best install comes first, followed by every other unrezzed
                    // ICE that has no ProhibitRezState.
                    if (IsUpcomingUnbrokenSubroutine(data.GameState, "rez"))
                    {
                        var rezOptions = new List<AvailableActionModel>()
                            {
                                new AvailableActionModel()
                                {
                                    Type = PlayerActionType.Rez,
                                    Card1Id = bestInstall.InstanceID,
                                    CreditCostModifier = -2
                                }
                            }
                            .Concat(
                                data.GameState.GetUnrezzedIce()
                                    .Where(i => !i.StateEffects.Any(se => se is ProhibitRezState))
                                    .Where(i => i.InstanceID != bestInstall.InstanceID)
                                    .Select(i => new AvailableActionModel()
                                    {
                                        Type = PlayerActionType.Rez,
                                        Card1Id = i.InstanceID,
                                        CreditCostModifier = -2
                                    }))
                            .ToList();
                        var bestRezHint = new PredictedActionsHintData(data.GameState, rezOptions, new HashSet<For>());
                        var bestRez = GetBestICEToRez(bestRezHint, subroutineSynergy);
                        // Only when the rez chooser also picks the best install is that card
                        // installed. A null result falls through to the zone-based fallback below.
                        if (bestRez?.Card1Id == bestInstall.InstanceID)
                        {
                            var finalOptions = installOptions.Where(a => a.Card1Id == bestInstall.InstanceID)
                                .ToList();
                            // Hack.
                            var goodInstallLocation = bestInstall.Zone;

                            // Prefers an install of that card from the zone it currently sits in,
                            // else any of its install actions.
                            var corpAvailableAction = GetBestInstallCorpFromZoneOrNull(data.GameState, finalOptions, goodInstallLocation) ??
                                                      finalOptions.First();

                            return corpAvailableAction;
                        }
                    }

                    // Falls back to installing from Archives, then HQ. This can return null when
                    // neither zone offers an install.
                    var corpAvailableAction2 = GetBestInstallCorpFromZoneOrNull(data.GameState, availableActions,
                                                   CardInstanceZoneType.Archives) ??
                                               GetBestInstallCorpFromZoneOrNull(data.GameState, availableActions,
                                                   CardInstanceZoneType.HQ);

                    return corpAvailableAction2;
                }
            }

            if (options.Contains(PlayerActionType.Rez))
            {
                // The rez branch runs only when no install branch returned.
                var bestRez = GetBestICEToRez(
                    new PredictedActionsHintData(data.GameState, availableActions, new HashSet<For>()),
                    subroutineSynergy);
                if (bestRez != null)
                {
                    var rezCard = data.GameState.GetInstanceFromId(bestRez.Card1Id);
                    return bestRez;
                }

                // First throws if no PassPriority action is offered, so a pass option must be
                // present whenever no rez is chosen.
                return availableActions.First(a => a.Type == PlayerActionType.PassPriority);
            }
            
            return availableActions.First(a => a.Type == PlayerActionType.PassPriority);
        }

        /// <summary>
        /// Scores a server for this card. A server with ICE gets the maximum value when any ICE
        /// sits in HQ or in the Archives discard. It gets the default value when some unrezzed ICE
        /// there costs more than the corp can spend on rezzing it. All other cases, including a
        /// null server, score 0.
        /// </summary>
        private double CardAction_CraftyLittleNumber_SCOREABLEAREA_CardHintHelper(CardSpecificServerHintData data)
        {
            if (data.Server != null && data.Server.Ice.Count > 0)
            {
                if (data.GameState.HQ.Hand.Any(c => c.Info.Type == CardType.ICE) ||
                    data.GameState.Archives.Discard.Any(c => c.Info.Type == CardType.ICE))
                {
                    return CorpStrategyParameters.MitraAmanDefenceValueMaximum;
                }

                if (data.Server.Ice.Any(c => !c.IsRezzed && (data.GameState.GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Rez, c) < data.GameState.GetModifiedBaseCreditCostForCard(c))))
                {
                    return CorpStrategyParameters.MitraAmanDefenceValueDefault;
                }
            }

            return 0;
        }

        private bool CardAction_CraftyLittleNumber_CanInstall_CardHintHelper(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Allowed only in a scoring server whose root holds no card titled "Mitra Aman".
            if (IsScoringServer(data.GameState, data.AvailableAction.Server))
            {
                return !data.AvailableAction.Server.Root.Any(c => c.Info.Title == "Mitra Aman");
            }

            return false;
        }

        private bool SimpleChoiceForAbility_MindGameDuel_3CostRezForBio_OPTION_CardHintHelper(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // The option is only considered in these two paid-ability windows of a run.
            if (data.GameState.RunState != RunState.Initiation_PaidAbility && data.GameState.RunState != RunState.Movement_PaidAbility2)
            {
                return false;
            }
            var upcomingIce = GetNextUpcomingIceCardOrNull(data.GameState);
            if (upcomingIce != null)
            {
                if (!upcomingIce.IsRezzed)
                {
                    var iceRezBaseCost = data.GameState.GetModifiedBaseCreditCostForCard(upcomingIce);
                    var corpCanSpendForRez =
                        data.GameState.GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Rez,
                            upcomingIce);
                    // Shortfall between the rez cost and the spendable credits. For example, cost
                    // 5 with 3 spendable gives 2, which the three-credit bonus covers. Cost 8 with
                    // 3 spendable gives 5, so this case falls through to the swap check.
                    var diffForRez = iceRezBaseCost - corpCanSpendForRez;
                    if (diffForRez > 0 && diffForRez <= 3)
                    {
                        return true;
                    }
                }
                // Otherwise the option is worth taking only if some ICE in HQ or Archives would
                // protect the server better than the upcoming ICE.
                return CardChoice_MindGameDuel_3CostRezForBio_CHOICE_CardHintHelper(data.GameState,
                    upcomingIce,
                    data.GameState.HQ.Hand.Concat(data.GameState.Archives.Discard).Where(c => c.Info.Type == CardType.ICE)
                        .ToList()) != null;
            }
            return false;
        }

        private int SimpleChoiceForAbility_MindGameDuel_3CostRezForBio_AIPreference_CardHintHelper(
            SimpleChoiceForAbilityHintData data)
        {
            // Only the first simple option is read; it is preferred (1) when its text contains the
            // digit 3 and a better swap target exists.
            var option = data.SimpleOptions[0];
            if (!option.Item2.Contains('3'))
            {
                return 0;
            }

            return CardChoice_MindGameDuel_3CostRezForBio_CHOICE_CardHintHelper(data.GameState,
                GetNextUpcomingIceCardOrNull(data.GameState),
                data.GameState.HQ.Hand.Concat(data.GameState.Archives.Discard).Where(c => c.Info.Type == CardType.ICE)
                    .ToList())!=null ? 1  : 0;
        }

        /// <summary>
        /// Uses the approached ICE and passes allowNull as false, so a card is always returned when
        /// targets exist.
        /// </summary>
        private CardInstance CardChoiceForAbility_MindGameDuel_3CostRezForBio_CHOICE_CardHintHelper(CardChoiceForAbilityHintData data)
        {
            return CardChoiceForAbility_MindGameDuel_3CostRezForBio_CHOICE_CardHintHelper(data.GameState,
                data.GameState.GetApproachedIce(),
                data.CardInstances, false);
        }

        /// <summary>
        /// Picks the target whose protection value for the run server is strictly above the current
        /// ICE's value; ties keep the current ICE.
        /// </summary>
        private CardInstance CardChoiceForAbility_MindGameDuel_3CostRezForBio_CHOICE_CardHintHelper(CGameState gameState,
            CardInstance iceCard,
            List<CardInstance> targets,
            bool allowNull = false)
        {
            if (targets.Count > 0)
            {
                var server = gameState.HACK_GetTimingEngine().GetRunServer();
                if (server != null)
                {
                    // Three credits are added for the duration of the evaluation, so affordability
                    // reflects the ability's bonus. They are subtracted again before any return.
                    gameState.CorpCredits += 3;
                    var payableTargets =
                        targets.Where(c => gameState.CanPayCosts(c, gameState.GetRezCost(c), SpendingType.Rez, PlayerSide.Corporation, null))
                            .ToList();
                    var currentIceScore = GetCardProtectionValue(gameState, iceCard, server, false);
                    var selectedTarget = iceCard;
                    foreach (var payableTarget in payableTargets)
                    {
                        var value = GetCardProtectionValue(gameState, payableTarget, server, false);
                        if (value > currentIceScore)
                        {
                            currentIceScore = value;
                            selectedTarget = payableTarget;
                        }
                    }

                    gameState.CorpCredits -= 3;

                    // A result is returned only when some target beat the current ICE. Otherwise
                    // the allowNull flag decides between null and the first target, and First
                    // throws on an empty list.
                    if (selectedTarget != iceCard)
                    {
                        return selectedTarget;
                    }
                }
            }

            if (allowNull)
            {
                return null;
            }

            return targets.First();
        }

        private CardInstance CardChoice_MindGameDuel_3CostRezForBio_CHOICE_CardHintHelper(CGameState gameState,
            CardInstance iceCard,
            List<CardInstance> targets)
        {
            return CardChoiceForAbility_MindGameDuel_3CostRezForBio_CHOICE_CardHintHelper(gameState, iceCard, targets, true);
        }

        /// <summary>
        /// When the runner still has clicks, only ICE installs from the ranked list are considered.
        /// Otherwise any ranked install is taken, and when nothing qualifies it returns the pass
        /// action or null.
        /// </summary>
        private AvailableActionModel Operation_HitTheGenki_BEST_CardHintHelper(AvailableActionsHintData data)
        {
            if (data.GameState.GetRemainingClicks(PlayerSide.Runner) > 0)
            {
                // Try to trash dangerous stuff
                var installOptions = GetRankedCorpInstallOptions(data.GameState, data.AvailableActionModels,
                        new RankedInstallFlags(true, true), int.MaxValue, null).Select(la => la.Action)
                    .Where(aam => data.GameState.GetInstanceFromId(aam.Card1Id)?.Info.Type == CardType.ICE);
                var option = installOptions.FirstOrDefault();
                if (option != null)
                {
                    return option;
                }
            }
            else
            {
                // Normal logic.
                var installOptions = GetRankedCorpInstallOptions(data.GameState, data.AvailableActionModels,
                        new RankedInstallFlags(false, true), int.MaxValue, null).Select(la => la.Action);
                var option = installOptions.FirstOrDefault();
                if (option != null)
                {
                    return option;
                }
            }

            // Default
            return data.AvailableActionModels.Where(aam => aam.Type == PlayerActionType.PassPriority).FirstOrDefault();
        }

        private bool ActionReplacement_MindRipsInstallHQ_CanReplace_CardHintHelper(ActionReplacementHintData data)
        {
            // Replacement is allowed only if no tags were removed this turn and the card is in HQ.
            // It also must not be a high-value target.
            return data.GameState.TurnHistory.None<TagsRemovedRecord>() &&
                   (data.OldAction.Card1.Server == data.GameState.HQ) && !IsHighValueTarget(data.GameState, data.OldAction.Card1);
        }

        private PlayerActionType CardAction_Exposure_SAFESAFE_CardHintHelper(CardSpecificAvailableActionsHintData data)
        {
            // Uses the operations left in R&D as candidates; a viable pick means the trigger is
            // selected, otherwise the AI passes.
            var operations = data.GameState.RnD.Deck.Where(c => c.Info.Type == CardType.Operation).ToList();
            var bestOption = CardChoice_Exposure_PreventionByType_OPTIONS_CardHintHelper(data.GameState, operations, data.ThisCard.InstanceID);
            if (bestOption == null)
            {
                return PlayerActionType.PassPriority;
            }
            return PlayerActionType.SelectTrigger;
        }

        private List<CardInstance> CardChoice_MindGameDuel_MultipleCores_CHOICE_CardHintHelper(CardChoiceForAbilityHintData data)
        {
            // Without new search trees, it offers one instance per distinct title, taking the
            // first occurrence. Otherwise it returns the single best choice, or an empty list.
            if (!AreNewTreesAllowed)
            {
                var options = new List<CardInstance>();
                foreach (var distinctTitle in data.CardInstances.Select(c => c.Info.Title).Distinct().ToList())
                {
                    options.Add(data.CardInstances.First(c => c.Info.Title == distinctTitle));
                }
                return options;
            }
            else
            {
                var bestOption = CardChoiceForAbility_Exposure_PreventionByType_OPTIONS_CardHintHelper(data.GameState, data.CardInstances,
                    data.AbilityInvocationData.SourceCard.InstanceID);
                if (bestOption != null)
                {
                    return new List<CardInstance>() { bestOption };
                }

                return new List<CardInstance>();
            }
        }
        
        /// <summary>
        /// Searches two steps ahead for a card choice that leads to an event or operation being
        /// played beyond the copies held in HQ.
        /// </summary>
        private CardInstance CardChoiceForAbility_Exposure_PreventionByType_OPTIONS_CardHintHelper(CGameState gameState,
            List<CardInstance> options,
            int cacheID,
            bool allowNull = false)
        {
            if (options.Count < 1)
            {
                return null;
            }

            var state = gameState;

            // Hack: Apply Embedded Reporting.
            var request = gameState.HACK_GetGameSession().GetCurrentRequest() as AvailableActionsRequest;
            // When an Embedded Reporting trigger is offered, that trigger is submitted on a copied
            // session. The search then runs on the resulting state and leaves the live game
            // unchanged.
            if (request != null && request.Actions.Any(aam => aam.Type == PlayerActionType.SelectTrigger
                                                              && gameState.GetInstanceFromId(aam.Card1Id).Info.Title == "Embedded Reporting"))
            {
                state = gameState.HACK_GetGameSession().CreateCopy().GameState;
                state.HACK_GetGameSession().SubmitResponse(new AvailableActionsResponse()
                {
                    ChosenAction = request.Actions.First(aam => aam.Type == PlayerActionType.SelectTrigger
                                                                && gameState.GetInstanceFromId(aam.Card1Id).Info.Title ==
                                                                "Embedded Reporting")
                }, true);
            }

            // The HQ counts come from the live state, one entry per distinct option title, before
            // any simulated play.
            var originalCountsInHand = new Dictionary<string, int>();
            foreach (var cardTitle in options.Select(c => c.Info.Title))
            {
                if (!originalCountsInHand.ContainsKey(cardTitle))
                {
                    originalCountsInHand[cardTitle] = gameState.HQ.Hand.Count(c => c.Info.Title == cardTitle);
                }
            }
            
            var bestResponse =  GetBestScoreTrashKillResponseOrNull(state, 2, new AvailableActionModel(){Card1Id = cacheID},
                    (session, decision) => session.GameState.TurnHistory.Any<EventOpRecord>(
                        (eor) => !originalCountsInHand.ContainsKey(eor.EventOpCardInfo.Title) ||
                           originalCountsInHand[eor.EventOpCardInfo.Title] <
                           session.GameState.TurnHistory.CountWhere<EventOpRecord>(
                               (ceor) => ceor.EventOpCardInfo.Title == eor.EventOpCardInfo.Title)))
                as ChooseCardsResponse;
            if (bestResponse != null && bestResponse.ChosenCards.Count > 0)
            {
                // The chosen id is resolved in the state that was searched, which may be the copy.
                return state.GetInstanceFromId(bestResponse.ChosenCards[0]);
            }
            
            if (allowNull)
            {
                return null;
            }

            return options[0];
        }

        private CardInstance CardChoice_Exposure_PreventionByType_OPTIONS_CardHintHelper(CGameState gameState,
            List<CardInstance> options,
            int cacheID)
        {
            return CardChoiceForAbility_Exposure_PreventionByType_OPTIONS_CardHintHelper(gameState, options, cacheID, true);
        }


        private bool CardAction_IntrusionDetection_CanInstall_CardHintHelper(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Needs more than three cards in R&D, plus either an economy or replacement purpose or
            // at least one HQ card worth moving back.
            return (data.ForPurposes.Contains(For.CardEconomy) || data.ForPurposes.Contains(For.ActionReplacement) ||
                    GetBestCardsToMoveFromHQToRnD(data.GameState, data.GameState.HQ.Hand, true, 0).Count > 0)
                   && data.GameState.RnD.Deck.Count > 3;
        }

        private List<CardInstance> CardChoice_IntrusionDetection_SHUFFLEBACK_CardHintHelper(CardChoiceForAbilityHintData data)
        {
            return GetBestCardsToMoveFromHQToRnD(data.GameState, data.CardInstances, true, data.MinToChoose, data.MaxToChoose);
        }

        /// <summary>
        /// Extradition: Untrash.
        /// </summary>
        private bool CardAction_Extradition_CanUntrash_CardHintHelper(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Used only in the corp's pre-turn window with at least one advancement token. It also
            // needs one of these: a second token, the card being known to the runner, weak server
            // protection, or a runner base credit pool above one.
            return data.GameState.HACK_GetTimingEngine().GetTurnState() == TurnState.CorpPreTurnBeginsWindow
                   && data.ThisCard.AdvancementTokens > 0 &&
                   (
                       data.ThisCard.AdvancementTokens > 1 || IsCardKnownToRunner(data.ThisCard) || IsServerProtectionWeak(data.GameState, data.ThisCard.Server, PlayerSide.Corporation) || data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner) > 1
                   );
        }

        private bool Card_Datasucker_CanUseOnIce_CardHintHelper(IcebreakerIceHintData data)
        {
            // True only when the ICE is known to the runner and the icebreaker card is the same
            // instance as the ICE.
            return IsCardKnownToRunner(data.IceCard) && data.IcebreakerCard == data.IceCard;
        }

        private AvailableActionModel Operation_DirectShare_BEST_CardHintHelper(AvailableActionsHintData data)
        {
            // Add cards to archives in case board isn't empty.
            var archivesOption = GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels, CardInstanceZoneType.RunnerScorePile
            );
            if (archivesOption == null)
            {
                // Next it prefers an action whose ServerId resolves to no server. Failing that, it
                // takes the first action, and First throws if none are offered.
                archivesOption = data.AvailableActionModels.FirstOrDefault(aam => data.GameState.GetServerByID(aam.ServerId) == null);
            }
            
            if (archivesOption == null)
            {
                archivesOption = data.AvailableActionModels.First();
            }
            return archivesOption;
        }
    }
}
