/*
 * Card-specific AI hints: small predicates, scores and choice pickers that the strategy calls for
 * particular cards, mostly built on shared helpers such as IsCompatibleBreakerInstalled,
 * GetBestInstallCorpFromHQOrPassPriority, GetBestTrashChoice and GetBestCardToAdvance. Runner-side
 * hints weigh programs hosted on another card, icebreaker compatibility with ice, and trash costs.
 * Corp-side hints pick installs, advancements and cards to move between zones. Integer hints are
 * penalties, and PlayerActionType results choose between SelectTrigger and PassPriority. The
 * methods keep no state of their own; GetBreakersToInstallForNonRunPriority is the one helper here
 * that another method in this file reuses.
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
        bool GetPlayerActionPriorityHint_28197_Forced(IcebreakerIceHintData data)
        {
            // The ability is found by matching its exact description text, so any change to that
            // text makes the lookup fail.
            const string abilityDescription = "Install 1 hosted program.";
            Ability installFromMadani =
                data.IcebreakerCard.GetFinalPaidAbilities().Where(a => a.DescriptionString == abilityDescription)
                    .FirstOrDefault();
            // A missing ability is treated as a broken card definition and throws, rather than
            // quietly returning false.
            if (installFromMadani == null)
            {
                throw new Exception("Madani seems to have an ability missing or has its description changed?");
            }
            // True only when this install ability has no AbilityUsedRecord in the turn history and
            // at least one hosted card can break the ice being considered.
            return !data.GameState.TurnHistory.Any<AbilityUsedRecord>(aur => aur.AbilityUsed == installFromMadani) && 
                                                           data.IcebreakerCard.HostChildren.Any(hc => IsCompatibleBreakerForIce(data.GameState, hc, data.IceCard, PlayerSide.Runner));
        }

        int GetAccessValueHint_29006_Starting(CardSpecificServerHintData data)
        {
            // Hosted icebreakers and trojans count here; other hosted programs are ignored.
            IEnumerable<CardInstance> breakers =
                data.ThisCard.HostChildren.Where(
                    hc => hc.GetFinalSubtypes().Any(st => st == Subtype.Icebreaker || st == Subtype.Trojan));

            // With nothing relevant hosted, access carries no penalty.
            if (breakers.Count() < 1)
            {
                return 0;
            }

            // The penalty applies only while the runner does not know some ice on the server.
            bool anyIceNotKnown = data.Server.Ice.Any(s => !IsCardKnownToRunner(s));
            if (anyIceNotKnown)
            {
                // The penalty equals the most expensive hosted breaker's modified base cost. For
                // example, hosted costs of 2 and 4 give -4.
                return -breakers.Max(hc => data.GameState.GetModifiedBaseCreditCostForCard(hc));
            }
            return 0;
        }

        List<AvailableActionModel> GetAvailableActionsForPurposesHint_29006_ApproachingAnyCriticalServer(AvailableActionsHintData data)
        {
            // Returns null during a run, so this hint only shapes play outside runs.
            if (IsMidRun(data.GameState))
            {
                return null;
            }
            // The allowNone argument is false, so there is always at least one hosted card
            // proposed for install.
            return GetBestRunnerInstallsAndOrPassPriority(data.GameState, data.AvailableActionModels, GetBreakersToInstallForNonRunPriority(data.GameState, false), int.MaxValue, int.MaxValue);
        }

        List<CardInstance> GetBreakerToDiscard_29006_OnDiscardMadani_(CGameState gameState, List<CardInstance> cardOptions, CardInstance madani)
        {
            List<CardInstance> matches = new List<CardInstance>();
            // This first option is the fallback when no option passes the filters below.
            CardInstance defaultChoice = cardOptions.FirstOrDefault();

            // Options are taken in grip priority order, and only those present in cardOptions are
            // kept.
            List<CardInstance> priorities =
                GetGripPriorities(gameState, null).Where(c => cardOptions.Contains(c)).ToList();

            // Breakers already installed and those still hosted count as present, which avoids
            // discarding a copy that duplicates one of them.
            List<CardInstance> breakersAlreadyInstalled =
                gameState.InstalledIcebreakers().Concat(madani.HostChildren).ToList();

            // This is a front-to-back pass over the priority list, so matches keep grip priority
            // order.
            while (priorities.Count > 0)
            {
                CardInstance p = priorities.First();
                priorities.RemoveAt(0);
                // Trojans are always kept, even when they share a title.
                if (p.GetFinalSubtypes().Contains(Subtype.Trojan))
                {
                    matches.Add(p);
                }
                else if (p.GetFinalSubtypes().Contains(Subtype.Icebreaker) && !matches.Concat(breakersAlreadyInstalled).Any(cc => cc.Info.Title == p.Info.Title))
                {
                    matches.Add(p);
                }
            }

            if (matches.Count > 0)
            {
                return matches;
            }
            return new List<CardInstance>{defaultChoice};
        }

        List<CardInstance> GetBreakersToInstallForNonRunPriority(CGameState gameState, bool allowNone)
        {
            List<CardInstance> breakersToInstall = new List<CardInstance>();
            // First throws if no card in the rig has this title, so callers need that card
            // installed.
            CardInstance madani = gameState.Rig.First(c => c.Info.Title == "Madani");

            // While encountering ice, hosted breakers are proposed only if no compatible breaker
            // is installed. The host card counts as installed for that check.
            if (gameState.EncounteredIce != null)
            {
                if (!IsCompatibleBreakerInstalled(gameState, gameState.EncounteredIce, new List<CardInstance> { madani }, PlayerSide.Runner))
                {
                    breakersToInstall =
                        madani.HostChildren.Where(
                            hc => IsCompatibleBreakerForIce(gameState, hc, gameState.EncounteredIce, PlayerSide.Runner)).
                            ToList();
                }
            }
            else if (gameState.TurnState == TurnState.CorpPreEndOfTurnWindow)
            {
                CardInstance madaniProgramToInstall =
                    madani.HostChildren.FirstOrDefault(
                        hc =>
                        hc.GetFinalMemoryCost() <= GetAvailableMemory(gameState, hc, new List<CardInstance> {madani}) &&
                        !hc.GetFinalSubtypes().Any(st => st == Subtype.Icebreaker || st == Subtype.Trojan));

                if (madaniProgramToInstall != null)
                {
                    breakersToInstall = new List<CardInstance>{madaniProgramToInstall};
                }
            }

            // When nothing was selected and allowNone is false, this falls back to the first
            // hosted card.
            if (breakersToInstall.Count < 1 && !allowNone)
            {
                breakersToInstall = new List<CardInstance> {madani.HostChildren[0]};
            }

            return breakersToInstall;
        }

        int GetPlayerActionPriorityHint_38137_Forced(CardSpecificServerHintData data)
        {
            // The penalty is capped by the credits on this card. For example, a trash cost of 4
            // with 2 credits hosted gives -2.
            return -Math.Min(GetMaxTrashCreditCostThatCouldBeAccessed(data.GameState, data.Server, PlayerSide.Runner), data.ThisCard.Credits);
        }

        double GetOnPurposePotential_38137_ApproachingAnyCriticalServer(CardSpecificAvailableActionsServerHintData data)
        {
            // Run potential grows linearly with the largest trash cost that could be accessed on
            // the server.
            return RunnerStrategyParameters.AzimatRunPotentialPerTrashCreditCost *
                   GetMaxTrashCreditCostThatCouldBeAccessed(data.GameState, data.Server, PlayerSide.Runner);
        }

        bool GetPlayerActionPriorityHint_73914_Forced(IcebreakerIceHintData data)
        {
            // Ice that disables host children cannot be helped by this card, so the hint gives no
            // priority.
            if (IsKnownDisablerOfHostChildren(data.IceCard))
            {
                return false;
            }

            // Once installed, the card only matters for the ice it is hosted on.
            if (data.IcebreakerCard.IsInstalled() && data.IceCard != data.IcebreakerCard.HostParent)
            {
                return false;
            }

            List<CardInstance> cardInstancesToInclude = new List<CardInstance> {data.IcebreakerCard};
            // A non-ICE host is included as well, so breakers the host provides count toward
            // compatibility.
            if (data.IcebreakerCard.HostParent != null && data.IcebreakerCard.HostParent.Info.Type != CardType.ICE)
            {
                cardInstancesToInclude.Add(data.IcebreakerCard.HostParent);
            }

            if (!IsCompatibleBreakerInstalled(data.GameState, data.IceCard, cardInstancesToInclude, PlayerSide.Runner))
            {
                // If no compatible breaker is installed, this checks whether one would match once
                // the ice also carried every missing subtype among Barrier, Code Gate and Sentry.
                CardInfo originalInfo = data.IceCard.Info;
                List<Subtype> unicodeSubtypesAvailable = new List<Subtype>{Subtype.Barrier, Subtype.CodeGate, Subtype.Sentry}.Where(st => !originalInfo.SubTypes.Contains(st)).ToList();
                if (unicodeSubtypesAvailable.Count == 0)
                {
                    return IsCompatibleBreakerInstalled(data.GameState, data.IceCard, cardInstancesToInclude, PlayerSide.Runner);
                }
                // The subtypes are added to a clone so the card definition is not changed; the
                // ice's Info is swapped only for this check and restored right after, before the
                // result is returned.
                CardInfo dummyInfo = originalInfo.CloneWithOwnSubTypes();
                dummyInfo.SubTypes.AddRange(unicodeSubtypesAvailable);
                data.IceCard.Info = dummyInfo;
                bool bestResult = IsCompatibleBreakerInstalled(data.GameState, data.IceCard, cardInstancesToInclude, PlayerSide.Runner);
                data.IceCard.Info = originalInfo;
                return bestResult;
            }
            return false;
        }

        bool
            IsCorrectTargetForPurposeHint_74864_RecurringCredits_Or_Replenish_Or_Customized_Secretary_Created_Recurring_Credits(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // The target is valid only when this card can break the ice held in Card2 of the
            // action.
            return IsCompatibleBreakerForIce(data.GameState, data.ThisCard, data.AvailableAction.Card2, PlayerSide.Runner);
        }

        bool GetIsSafeForSelfTrashHint_76831_Replenish(CardSpecificHintData data)
        {
            // Self-trash is allowed only when a compatible breaker for the host ice stays
            // available, counting this card.
            return IsCompatibleBreakerInstalled(data.GameState, data.ThisCard.HostParent, new List<CardInstance> {data.ThisCard}, PlayerSide.Runner);
        }

        bool GetPlayerActionPriorityHint_153887_CardSpecific(CardSpecificHintData data)
        {
            // Priority follows whether a run on R&D is possible, using the cached result.
            return IsCachedRunPossibleForServer(data.GameState, data.GameState.RnD);
        }

        PlayerActionType GetPlayerActionPriorityHint_153887_CardSpecificAvailableActions(CardSpecificAvailableActionsHintData data)
        {
            // The trigger is used only if it would let at least one extra new card be accessed
            // from R&D.
            return GetCountExtraNewCardsThatWouldBeAccessed(data.GameState, data.GameState.RnD, 1) > 0 ? PlayerActionType.SelectTrigger : PlayerActionType.PassPriority;
        }

        bool GetPlayerActionPriorityHint_186593_OnTrash_OnRunnerCardRezzed(CardSpecificHintData data)
        {
            // Every installed runner card except this one is a candidate. The trigger is worth
            // using only if the best-choice helper finds some card to trash.
            return GetBestTrashChoiceOrNull(data.GameState, data.GameState.GetInstalledRunnerCards().Where(c => c != data.ThisCard).ToList(), PlayerSide.Runner) != null;
        }

        PlayerActionType GetPlayerActionPriorityHint_186593_OnTrash_OnRunnerCardRezzedAvailableActions(CardSpecificAvailableActionsHintData data)
        {
            // Uses the same test as the priority hint above and maps it to SelectTrigger or
            // PassPriority.
            bool trashGood = GetBestTrashChoiceOrNull(data.GameState, data.GameState.GetInstalledRunnerCards().Where(c => c != data.ThisCard).ToList(), PlayerSide.Runner) != null;
            return trashGood ? PlayerActionType.SelectTrigger : PlayerActionType.PassPriority;
        }

        CardInstance
            GetCardChoices_186593_OnTrashCardChoice(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Runner);
        }

        bool
            IsCorrectTargetForPurposeHint_186593_OnTrash_OnRunnerCardRezzedAvailableActions(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return IsApproachingAnyCriticalServer(data.GameState);
        }

        CardInstance
            GetCardChoices_186593_OnTrashAvailableActionsCardChoice(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation);
        }

        AvailableActionModel
            LastTimingActionOverride_190251_ApproachingRestrpsvVoyager(AvailableActionsHintData data)
        {
            // Installing from R&D takes precedence; an HQ install is considered only when no R&D
            // install is chosen.
            AvailableActionModel model = GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels, CardInstanceZoneType.RnD);
            if (model != null)
            {
                return model;
            }

            // A PassPriority option is appended so the helper can return a pass, which this method
            // maps to null.
            AvailableActionModel installFromHQModel = GetBestInstallCorpFromHQOrPassPriority(data.GameState,
                data.AvailableActionModels.Append(new AvailableActionModel
                {
                    Type = PlayerActionType.PassPriority
                }).ToList());
            if (installFromHQModel.Type != PlayerActionType.PassPriority)
            {
                return installFromHQModel;
            }
            return null;
        }

        AvailableActionModel LastTimingActionOverride_216670_Mirrormorph(AvailableActionsHintData data)
        {
            return GetBestInstallCorpFromZoneOrNull(data.GameState, data.AvailableActionModels,
                CardInstanceZoneType.Archives);
        }

        bool GetIsSafeForSelfTrashHint_223883_KnownInstall_Peppermint(IcebreakerIceHintData data)
        {
            // True only when the ice is known to the runner and the two hint cards are the same
            // instance.
            return IsCardKnownToRunner(data.IceCard) && data.IcebreakerCard == data.IceCard;
        }

        CardInstance GetCardChoices_225762_DefaultForAbilities(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation);
        }

        AvailableActionModel
            LastTimingActionOverride_225762_CreatedAgenda_FriendlyLicensee_Resistant_BFG_ArtificialScarcity(AvailableActionsHintData data)
        {
            return GetBestInstallCorpFromHQOrPassPriority(data.GameState,
                data.AvailableActionModels);
        }

        bool GetPlayerActionPriorityHint_258723_DoNotReveal(CardSpecificHintData data)
        {
            // Because && binds tighter than ||, a card qualifies if it is an Agenda or Hostile
            // card more than one counter below its advancement limit, or if it is useful for
            // over-advancing, whatever its type.
            return data.GameState.GetInstalledCorpCards().Any(card =>
                       (card.Info.Type == CardType.Agenda || card.GetFinalSubtypes().Contains(Subtype.Hostile)) &&
                       GetAdvancementLimit(data.GameState, card) - card.AdvancementTokens > 1 ||
                       IsCardUsefulFor(data.GameState, card, For.OverAdvance));
        }

        bool GetPreference_258723_NotWithGoodCheapRunnerAction(ActionReplacementHintData data)
        {
            // True when the economy helper, given these fixed arguments, prefers card economy over
            // credits.
            return GetPreferenceCreditOrCardEconomy(data.GameState, PlayerSide.Corporation, 2, 1, 0, 0) == For.CardEconomy;
        }

        AvailableActionModel LastTimingActionOverride_258723_NEXT_Design(AvailableActionsHintData data)
        {
            return GetBestInstallCorpFromHQOrPassPriority(data.GameState, data.AvailableActionModels);
        }

        bool
            IsCorrectTargetForPurposeHint_262088_CredgenWhenApproachingCleaners(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // The first case needs the Corp identity with this title, this card on the server
            // being run, the runner approaching a critical server, and no ability used by the Corp
            // identity this turn.
            if (data.GameState.CorpId.Info.Title ==
                "LEO Construction: Labor Solutions" &&
                data.ThisCard.Server ==
                GetRunServer(data.GameState) &&
                IsApproachingAnyCriticalServer(data.GameState, false) &&
                !data.GameState.TurnHistory.Any<AbilityUsedRecord>(aur => aur.Card == data.GameState.CorpId))
            {
                return true;
            }

            // The second case applies only in the Corp action phase with no clicks left.
            if (data.GameState.TurnState == TurnState.CorpActionPhaseTimingWindow &&
                data.GameState.GetRemainingClicks(PlayerSide.Corporation) == 0)
            {
                // Hypothetical installs are built for each ICE in HQ, with a cost modifier of the
                // rez cost of this card minus one. For example, a rez cost of 3 gives a modifier
                // of 2. A pass option is added, and each proposal is run through LegalActions.
                List<AvailableActionModel> availableAdvancements =
                    data.GameState.HQ.Hand.Where(ci => ci.Info.Type == CardType.ICE).Select(
                        ci => new AvailableAction
                        {
                            Type = PlayerActionType.InstallCorp,
                            Card1 = ci,
                            CreditCostModifier = -1 + data.GameState.GetRezCost(data.ThisCard).Credits
                        }).Append(new AvailableAction {Type = PlayerActionType.PassPriority}).
                        SelectMany(
                            aa =>
                            {
                                return LegalActions.ProcessProposedAction(PlayerSide.Corporation,
                                    aa,
                                    data.GameState);
                            }).ToList();
                AvailableActionModel bestAdvancement = GetBestInstallCorpFromHQOrPassPriority(data.GameState,
                    availableAdvancements);
                // The target is correct only when one of those installs beats passing.
                return bestAdvancement.Type != PlayerActionType.PassPriority;
            }

            return false;
        }

        AvailableActionModel LastTimingActionOverride_262088_CredgenWhenApproachingCleaners(AvailableActionsHintData data)
        {
            return GetBestInstallCorpFromHQOrPassPriority(data.GameState,
                data.AvailableActionModels);
        }

        CardInstance GetCardChoices_262615_ArchivesRetrieveChoice(CardChoiceForAbilityHintData data)
        {
            // Removing the card most worth returning to HQ, again and again, until one remains
            // leaves the least valuable card. With three options, two are removed.
            List<CardInstance> trashable = data.CardInstances.ToList();
            while (trashable.Count > 1)
            {
                trashable.Remove(GetBestCardToMoveFromArchivesToHQ(data.GameState, trashable, null));
            }

            return trashable.First();
        }

        int GetPreference_265083_DoNotReveal(SimpleChoiceForAbilityHintData data)
        {
            // Only unrezzed advanceable cards are considered. Option 0 is chosen when one of them
            // is worth advancing; otherwise option 1 is chosen.
            bool haveCardThatIsGoodToAdvance = GetBestCardToAdvanceOrNull(data.GameState, data.GameState.GetAdvanceableCards().Where(c => !c.IsRezzed).ToList()) != null;
            if (haveCardThatIsGoodToAdvance)
            {
                return 0;
            }
            return 1;
        }

        CardInstance GetCardChoices_265083_Advance(CardChoiceForAbilityHintData data)
        {
            return GetBestCardToAdvance(data.GameState, data.CardInstances);
        }

        bool
            IsCorrectTargetForPurposeHint_265083_Advance_OutOfClicksOrApproachingAnyCriticalServer(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return IsApproachingAnyCriticalServer(data.GameState);
        }

        PlayerActionType GetPlayerActionPriorityHint_265083_Advance_OutOfClicksOrApproachingAnyCriticalServer(CardSpecificAvailableActionsHintData data)
        {
            // The trigger is used only if some installed Corp card is worth advancing.
            return GetBestCardToAdvanceOrNull(data.GameState, data.GameState.GetInstalledCorpCards()) != null ? PlayerActionType.SelectTrigger : PlayerActionType.PassPriority;
        }

        CardInstance GetCardChoices_266145_Advance(CardChoiceForAbilityHintData data)
        {
            // This passes the helper's two flags as false and no extra filter.
            return GetBestCardToAdvance(data.GameState, data.CardInstances, false, false, null);
        }

        bool GetPlayerActionPriorityHint_319479_CardSpecific(CardSpecificHintData data)
        {
            // Priority is given only when the runner already knows this card.
            return IsCardKnownToRunner(data.ThisCard);
        }

        int GetPreference_319479_CardSpecific(SimpleChoiceForAbilityHintData data)
        {
            // Option 0 is chosen when the helper, allowed at most one card, would still move a
            // card from HQ to R&D; otherwise option 1.
            bool wouldMoveToRndEvenallAfterBoost = GetBestCardsToMoveFromHQToRnD(data.GameState, data.GameState.HQ.Hand, false, 0, 1).Count > 0;
            if (wouldMoveToRndEvenallAfterBoost)
            {
                return 0;
            }
            return 1;
        }

        List<CardInstance>
            GetCardChoices_319479_CardSpecific(CardChoiceForAbilityHintData data)
        {
            // The selection follows the minimum and maximum card counts the ability allows.
            return GetBestCardsToMoveFromHQToRnD(data.GameState, data.CardInstances, false, data.MinToChoose, data.MaxToChoose);
        }
    }
}
