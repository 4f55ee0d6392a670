/*
 * Small static helpers that turn a card, an available action or a hint-data object into a bool, an
 * int or double score, an action type, a choice index, a built action or a list of actions. Most
 * are one-line tests on card fields, the purpose tags in ForPurposes, click and credit counts, or
 * turn history, and several numbered members repeat the same logic under separate names.
 * ChooseSubroutineToResolve is the one multi-step routine. It gathers readable subroutine texts
 * and asks StrategySubroutineSelector for the best one, then maps the returned index back to its
 * ice and subroutine position.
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
        internal static bool IsNotInstalled(CardInstance c) => !c.IsInstalled();

        /// <summary>
        /// Yields 1 if the card holds a positive count of power counters or credits, else 0. With 0
        /// power counters and 2 credits the first test fails, so it returns 1; zero or negative
        /// values in both fields give 0.
        /// </summary>
        internal static int HasPowerCountersOrCredits(CardInstance card) => card.PowerCounters <= 0 && card.Credits <= 0 ? 0 : 1;

        internal static int CardCost(CardInstance card) => card.Info.Cost;

        /// <summary>
        /// Plain sum of the three hosted counts: 1 power, 2 virus and 3 credits give 6.
        /// </summary>
        internal static int HostedTokenTotal(CardInstance card) => card.PowerCounters + card.VirusCounters + card.Credits;

        internal static int CardCost2(CardInstance c) => c.Info.Cost;

        internal static int PowerCountersOf(CardInstance c) => c.PowerCounters;

        internal static int VirusCountersOf(CardInstance c) => c.VirusCounters;

        internal static int CreditsOf(CardInstance c) => c.Credits;

        internal static int InfluenceCostOf(CardInstance c) => c.Info.InfluenceCost;

        internal static int CardCost3(CardInstance c) => c.Info.Cost;

        internal static bool IsNotRezzed(CardInstance card) => !card.IsRezzed;

        internal static int CardCost4(CardInstance card) => card.Info.Cost;

        internal static int CardCost5(CardInstance card) => card.Info.Cost;

        internal static bool IsAgenda(CardInstance c) => c.Info.Type == CardType.Agenda;

        /// <summary>
        /// Uses GetFinalAgendaPoints, so the result may differ from the printed Info.AgendaPoints
        /// read by PrintedAgendaPointsOf.
        /// </summary>
        internal static int AgendaPointsOf(CardInstance c) => c.GetFinalAgendaPoints();

        internal static bool IsInstalled(CardInstance card) => card.IsInstalled();

        /// <summary>
        /// Scores 1 for a unique card and 0 otherwise, so it can be used as a sort or sum key.
        /// </summary>
        internal static int UniqueScore(CardInstance c) => c.Info.IsUnique ? 1 : 0;

        /// <summary>
        /// Hosted credits take precedence over cost: a card with 2 credits and cost 5 gives 2, and
        /// one with 0 credits and cost 3 gives 3.
        /// </summary>
        internal static int CreditsOrCost(CardInstance c) => c.Credits > 0 ? c.Credits : c.Info.Cost;

        internal static int IceScore(CardInstance c) => c.Info.Type == CardType.ICE ? 1 : 0;

        internal static bool IsAdvanceAction(AvailableActionModel aa) => aa.Type == PlayerActionType.Advance;

        internal static bool IsAdvanceAction2(AvailableActionModel aa) => aa.Type == PlayerActionType.Advance;

        internal static bool IsPassPriorityAction(AvailableActionModel aa) => aa.Type == PlayerActionType.PassPriority;

        internal static bool IsPassPriorityAction2(AvailableActionModel aa) => aa.Type == PlayerActionType.PassPriority;

        internal static int AgendaScore(CardInstance c) => c.Info.Type == CardType.Agenda ? 1 : 0;

        internal static bool IsAgenda2(CardInstance c) => c.Info.Type == CardType.Agenda;

        internal static bool IsAgenda3(CardInstance c) => c.Info.Type == CardType.Agenda;

        internal static bool IsNotAgenda(CardInstance c) => c.Info.Type != CardType.Agenda;

        internal static bool IsNotAgenda2(CardInstance c) => c.Info.Type != CardType.Agenda;

        internal static bool IsNotAgenda3(CardInstance c) => c.Info.Type != CardType.Agenda;

        internal static bool IsNotAgenda4(CardInstance c) => c.Info.Type != CardType.Agenda;

        /// <summary>
        /// Builds a new action model with only Type and Card1Id set. Events map to PlayEventOrOp
        /// and every other card type maps to InstallRunner.
        /// </summary>
        internal static AvailableActionModel ToPlayOrInstallAction(CardInstance c) => new AvailableActionModel
        {
            Type = c.Info.Type == CardType.Event ? PlayerActionType.PlayEventOrOp : PlayerActionType.InstallRunner,
            Card1Id = c.InstanceID
        };

        internal static bool IsPlayEventOrOpAction(AvailableActionModel aam) => aam.Type == PlayerActionType.PlayEventOrOp;

        internal static bool IsAgenda4(CardInstance c) => c.Info.Type == CardType.Agenda;

        internal static bool IsAgenda5(CardInstance c) => c.Info.Type == CardType.Agenda;

        internal static bool IsAgenda6(CardInstance c) => c.Info.Type == CardType.Agenda;

        /// <summary>
        /// Reads the printed agenda points from Info, not the adjusted value that AgendaPointsOf
        /// returns.
        /// </summary>
        internal static int PrintedAgendaPointsOf(CardInstance c) => c.Info.AgendaPoints;

        internal static bool IsAgenda7(CardInstance c) => c.Info.Type == CardType.Agenda;

        internal static bool IsPassPriorityAction3(AvailableActionModel aam) => aam.Type == PlayerActionType.PassPriority;

        internal static bool IsPassPriorityAction4(AvailableActionModel aam) => aam.Type == PlayerActionType.PassPriority;

        /// <summary>
        /// Purpose-tag tests like this one are true when the tag appears anywhere in
        /// data.ForPurposes, whatever other tags are present.
        /// </summary>
        internal static bool IsForActionReplacement(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.ActionReplacement);

        internal static bool IsForAdditionalRunPotential(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.AdditionalRunPotential);

        /// <summary>
        /// Ignores its argument and returns SelectTrigger for every card, as the other
        /// SelectTriggerAction members do.
        /// </summary>
        internal static PlayerActionType SelectTriggerAction(CardSpecificAvailableActionsHintData data) => PlayerActionType.SelectTrigger;

        internal static bool IsForRunAssistance(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.RunAssistance);

        internal static bool IsCostTrash(TrashRecordHintData data) => data.TrashRecord.Reason == TrashReason.Cost;

        /// <summary>
        /// Needs both actions to be of the same type, either play or install, and to use cards with
        /// the same title. The old card must not be hosted on the card titled "Bling" and the new
        /// one must be. For an unhosted card the null-conditional yields null, which counts as "not
        /// Bling" for the old action but fails the check for the new one.
        /// </summary>
        internal static bool IsBlingHostSwap(ActionReplacementHintData data)
        {
            return data.OldAction.Type == data.NewAction.Type
                && (data.OldAction.Type == PlayerActionType.PlayEventOrOp || data.OldAction.Type == PlayerActionType.InstallRunner)
                && data.OldAction.Card1.Info.Title == data.NewAction.Card1.Info.Title
                && data.OldAction.Card1.HostParent?.Info.Title != "Bling"
                && data.NewAction.Card1.HostParent?.Info.Title == "Bling";
        }

        /// <summary>
        /// Accepts every action, for callers that need a predicate that never filters.
        /// </summary>
        internal static bool AnyAction(AvailableActionModel aam) => true;

        /// <summary>
        /// True when no BasicAccessTrash action is on offer; an empty action list also gives true.
        /// </summary>
        internal static bool HasNoBasicAccessTrash(AvailableActionsActionSpecificForPurposesHintData data)
            => !data.AvailableActions.Exists(aam => aam.Type == PlayerActionType.BasicAccessTrash);

        internal static bool HasNoVirusCounters(CardSpecificHintData data) => data.ThisCard.VirusCounters < 1;

        /// <summary>
        /// Compares titles across all installed cards, so any installed copy makes this false.
        /// </summary>
        internal static bool NoCacophonyInstalled(CardSpecificHintData data)
            => !data.GameState.GetInstalledCards().Any(c => c.Info.Title == "Cacophony");

        /// <summary>
        /// Picks option index 0 whatever the choice offers.
        /// </summary>
        internal static int ChooseFirstOption(SimpleChoiceForAbilityHintData data) => 0;

        /// <summary>
        /// All four conditions must hold. The source card is installed, the target is a Corporation
        /// card, no agenda has been stolen this turn, and the turn history has no trash of a
        /// Corporation card attributed to the Runner.
        /// </summary>
        internal static bool IsCorpCardUntouchedThisTurn(TargetCardHintData data)
        {
            return data.SourceCard.IsInstalled()
                && data.TargetCard.Info.Side == PlayerSide.Corporation
                && !data.GameState.TurnHistory.Any<AgendaStolenRecord>()
                && !data.GameState.TurnHistory.Any<TrashRecord>(tr => tr.IsAttributedToPlayer(PlayerSide.Runner) && tr.TrashedCard.Info.Side == PlayerSide.Corporation);
        }

        /// <summary>
        /// Scores 9 for an installed card and 0 otherwise.
        /// </summary>
        internal static int InstalledValue(CardSpecificHintData data) => data.ThisCard.IsInstalled() ? 9 : 0;

        internal static bool IsForCreditEconomyAction(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.CreditEconomyAction);

        internal static int ChooseFirstOption2(SimpleChoiceForAbilityHintData data) => 0;

        internal static bool IsForRunPotentialOrCreditEconomy(AvailableActionsActionSpecificForPurposesHintData data)
            => data.ForPurposes.Contains(For.AdditionalRunPotential) || data.ForPurposes.Contains(For.CreditEconomyAction);

        /// <summary>
        /// Always takes the upper bound of the numeric range offered.
        /// </summary>
        internal static int ChooseMaximum(NumericChoiceForAbilityHintData data) => data.Maximum;

        internal static bool IsForRunAssistance2(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.RunAssistance);

        internal static bool IsForActionReplacement2(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.ActionReplacement);

        /// <summary>
        /// Passes only when HQ holds at most one card and this card does not host exactly one
        /// agenda. With 1 card in HQ and nothing hosted it passes. With 1 card in HQ and a single
        /// hosted agenda, or with 3 cards in HQ, it selects the trigger.
        /// </summary>
        internal static PlayerActionType ChooseTriggerUnlessHandLow(CardSpecificAvailableActionsHintData data)
        {
            if (data.GameState.HQ.Hand.Count <= 1
                && (data.ThisCard.HostChildren.Count != 1 || data.ThisCard.HostChildren[0].Info.Type != CardType.Agenda))
            {
                return PlayerActionType.PassPriority;
            }

            return PlayerActionType.SelectTrigger;
        }

        internal static int ChooseFirstOption3(SimpleChoiceForAbilityHintData data) => 0;

        internal static bool HasUnrezzedIce(CardSpecificHintData data) => data.GameState.GetUnrezzedIce().Count > 0;

        internal static int ConstantOne(CardSpecificHintData data) => 1;

        /// <summary>
        /// Qualifying cards are Resources costing more than 2 that carry the Connection or Job
        /// subtype. A cost-3 Connection counts, a cost-2 one does not.
        /// </summary>
        internal static bool HasExpensiveConnectionOrJobInGrip(CardSpecificHintData data)
            => data.GameState.GetGripForPlayOrInstall().Any(c => c.Info.Type == CardType.Resource && c.Info.Cost > 2
                && c.GetFinalSubtypes().Any(st => st == Subtype.Connection || st == Subtype.Job));

        internal static PlayerActionType SelectTriggerAction2(CardSpecificAvailableActionsHintData data) => PlayerActionType.SelectTrigger;

        /// <summary>
        /// Every clause must hold. The Runner identity is active and has exactly this title, the
        /// Runner has one click left, and the grip is already at maximum hand size. The replaced
        /// action must also install Hardware or a Program.
        /// </summary>
        internal static bool IsCryptarchitectFullHandInstall(ActionReplacementHintData data)
        {
            return data.GameState.RunnerId.IsActive
                && data.GameState.RunnerId.Info.Title == "Magdalene Keino-Chemutai: Cryptarchitect"
                && data.GameState.GetRemainingClicks(PlayerSide.Runner) == 1
                && data.GameState.GripCountForRevealOrTrash == data.GameState.GetMaxHandSize(PlayerSide.Runner)
                && data.OldAction.Type == PlayerActionType.InstallRunner
                && (data.OldAction.Card1.Info.Type == CardType.Hardware || data.OldAction.Card1.Info.Type == CardType.Program);
        }

        /// <summary>
        /// Gives 1 if the grip seen through GetGripForRevealOrTrash has any Program or Hardware,
        /// else 0.
        /// </summary>
        internal static int HasProgramOrHardwareInGrip(CardSpecificPlayerHintData data)
            => data.GameState.GetGripForRevealOrTrash().Any(c => c.Info.Type == CardType.Program || c.Info.Type == CardType.Hardware) ? 1 : 0;

        internal static bool IsForAdditionalRunPotential2(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.AdditionalRunPotential);

        /// <summary>
        /// Can go negative: with 0 Runner clicks left it returns -1.
        /// </summary>
        internal static int RunnerClicksLeftAfterOne(CardSpecificHintData data) => data.GameState.GetRemainingClicks(PlayerSide.Runner) - 1;

        internal static bool IsForCardEconomy(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.CardEconomy);

        /// <summary>
        /// Gives a small 0.1 bonus when the rig has any icebreaker without the AI subtype, and 0
        /// otherwise.
        /// </summary>
        internal static double NonAiBreakerRunValue(CardSpecificAvailableActionsServerHintData data)
            => data.GameState.Rig.Any(c => c.IsIceBreaker && !c.GetFinalSubtypes().Contains(Subtype.AI)) ? 0.1 : 0;

        /// <summary>
        /// Negates IsUniqueCopyAlreadyInstalled for this card.
        /// </summary>
        internal static bool IsNotUniqueDuplicate(CardSpecificHintData data) => !IsUniqueCopyAlreadyInstalled(data.GameState, data.ThisCard);

        internal static bool HasNonAiIceBreaker(AvailableActionsActionSpecificForPurposesHintData data)
            => data.GameState.Rig.Any(c => c.IsIceBreaker && !c.GetFinalSubtypes().Contains(Subtype.AI));

        internal static List<CardInstance> HostedCards(CardSpecificHintData data) => data.ThisCard.HostChildren;

        /// <summary>
        /// The count guard is needed because Enumerable.Max throws on an empty sequence. Hosted
        /// memory costs of 1 and 2 give -2, and no hosted cards give 0.
        /// </summary>
        internal static int NegativeMaxHostedMemoryCost(CardSpecificHintData data)
            => data.ThisCard.HostChildren.Count >= 1 ? -data.ThisCard.HostChildren.Max(hc => hc.GetFinalMemoryCost()) : 0;

        /// <summary>
        /// Strictly greater than 7, so 8 or more total memory.
        /// </summary>
        internal static bool HasMoreThanSevenMemory(AvailableActionsActionSpecificForPurposesHintData data) => data.GameState.GetTotalMemory() > 7;

        /// <summary>
        /// The conditional operator binds last, so the whole conjunction picks between 1 and 0. It
        /// is 1 only for R&amp;D when this card either has power counters or is not installed.
        /// </summary>
        internal static double RndWithPowerCountersValue(CardSpecificAvailableActionsServerHintData data)
            => data.Server is RnD && (data.ThisCard.PowerCounters > 0 || !data.ThisCard.IsInstalled()) ? 1 : 0;

        internal static bool HasNoPowerCounters(CardSpecificHintData data) => data.ThisCard.PowerCounters < 1;

        internal static int ChooseFirstOption4(SimpleChoiceForAbilityHintData data) => 0;

        /// <summary>
        /// Either missing resource blocks advancing. No Corporation clicks, or under 1 credit
        /// spendable on advancing this card, makes it true.
        /// </summary>
        internal static bool CorpCannotAdvance(AvailableActionsActionSpecificForPurposesHintData data)
            => data.GameState.GetRemainingClicks(PlayerSide.Corporation) < 1
               || data.GameState.GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Advance, data.ThisCard, null) < 1;

        /// <summary>
        /// With no server the null-conditional gives null, and null &gt; 0 is false, so a missing
        /// server counts as having no ice here.
        /// </summary>
        internal static bool ActionServerHasIce(AvailableActionsActionSpecificForPurposesHintData data) => data.AvailableAction.Server?.Ice.Count > 0;

        internal static bool CorpHasUnderTwoClicks(ActionReplacementHintData data) => data.GameState.GetRemainingClicks(PlayerSide.Corporation) < 2;

        internal static bool CorpHasUnderTwoClicks2(ActionReplacementHintData data) => data.GameState.GetRemainingClicks(PlayerSide.Corporation) < 2;

        /// <summary>
        /// Requires the Corporation action-phase timing window and at least 3 Corporation clicks
        /// remaining.
        /// </summary>
        internal static bool IsCorpActionWindowWithClicks(AvailableActionsActionSpecificForPurposesHintData data)
            => data.GameState.TurnState == TurnState.CorpActionPhaseTimingWindow && data.GameState.GetRemainingClicks(PlayerSide.Corporation) >= 3;

        internal static bool IsForCreditEconomyAction2(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.CreditEconomyAction);

        internal static bool IsOnCurrentServer(AvailableActionsActionSpecificForPurposesHintData data) => data.ThisCard.Server == data.GameState.CurrentServer;

        internal static PlayerActionType SelectTriggerAction3(CardSpecificAvailableActionsHintData data) => PlayerActionType.SelectTrigger;

        /// <summary>
        /// Treats a missing server as unprotected, unlike ActionServerHasIce, which is false for
        /// it.
        /// </summary>
        internal static bool ActionServerIsUnprotected(AvailableActionsActionSpecificForPurposesHintData data)
            => data.AvailableAction.Server == null || data.AvailableAction.Server.Ice.Count < 1;

        /// <summary>
        /// The old action must install ICE to the same server as the new action. The smaller of the
        /// Corporation's remaining clicks and the number of distinct ICE cards among ranked
        /// InstallCorp actions must be exactly 1. With 3 clicks and one ICE card ranked for two
        /// servers, Distinct gives 1 and it is true. With 2 clicks and two ICE cards it is false,
        /// and with 0 ICE cards the minimum is 0, which is also false. Ids that resolve to null
        /// drop out through the null-conditional.
        /// </summary>
        internal static bool IsSingleIceInstallReplacement(ActionReplacementHintData data)
        {
            return data.OldAction.Card1.Info.Type == CardType.ICE
                && data.OldAction.Server == data.NewAction.Server
                && Math.Min(data.GameState.GetRemainingClicks(PlayerSide.Corporation),
                    data.RankedActionModels.Where(ram => ram.Type == PlayerActionType.InstallCorp
                            && data.GameState.GetInstanceFromId(ram.Card1Id)?.Info.Type == CardType.ICE)
                        .Select(ram => ram.Card1Id).Distinct().Count()) == 1;
        }

        /// <summary>
        /// Returns an empty list unless the corp card with this title is installed. When it is, it
        /// takes the first ICE InstallCorp action, provided that action is not clickless and the
        /// Corporation has a click left. It then returns every available action for that same ICE
        /// card, such as installs to different servers.
        /// </summary>
        internal static List<AvailableActionModel> MerciaIceInstallActions(AvailableActionsHintData data)
        {
            List<AvailableActionModel> result = new List<AvailableActionModel>();

            if (data.GameState.GetInstalledCorpCards().Any(c => c.Info.Title == "Mercia B4LL4RD"))
            {
                AvailableActionModel oneIceInstall = data.AvailableActionModels.FirstOrDefault(aam => aam.Type == PlayerActionType.InstallCorp
                    && data.GameState.GetInstanceFromId(aam.Card1Id)?.Info.Type == CardType.ICE);

                if (oneIceInstall != null && !IsClicklessAction(data.GameState, oneIceInstall)
                    && data.GameState.GetRemainingClicks(PlayerSide.Corporation) > 0)
                {
                    result = data.AvailableActionModels.Where(aam => aam.Card1Id == oneIceInstall.Card1Id).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Option 0 while HQ is below maximum hand size minus one, otherwise option 1. With a
        /// maximum of 5, a hand of 3 gives 0 and a hand of 4 gives 1.
        /// </summary>
        internal static int ChooseByCorpHandSize(SimpleChoiceForAbilityHintData data)
            => data.GameState.HQ.Hand.Count < data.GameState.GetMaxHandSize(PlayerSide.Corporation) - 1 ? 0 : 1;

        internal static bool CorpCannotAdvance2(AvailableActionsActionSpecificForPurposesHintData data)
            => data.GameState.GetRemainingClicks(PlayerSide.Corporation) < 1
               || data.GameState.GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Advance, data.ThisCard, null) < 1;

        internal static PlayerActionType SelectTriggerAction4(CardSpecificAvailableActionsHintData data) => PlayerActionType.SelectTrigger;

        internal static bool IsCorpPreEndOfTurn(AvailableActionsActionSpecificForPurposesHintData data) => data.GameState.TurnState == TurnState.CorpPreEndOfTurnWindow;

        internal static PlayerActionType SelectTriggerAction5(CardSpecificAvailableActionsHintData data) => PlayerActionType.SelectTrigger;

        internal static int ChooseMaximum2(NumericChoiceForAbilityHintData data) => data.Maximum;

        internal static (CardInstance, int) ChooseSubroutineToResolve(ResolveSubroutinesHintData data)
        {
            // texts and candidates are filled in lockstep, so an index chosen over texts points at
            // the matching (ice, index) pair in candidates.
            List<string> texts = new List<string>();
            List<(CardInstance, int)> candidates = new List<(CardInstance, int)>();

            foreach ((CardInstance ice, int index) in data.Subroutines)
            {
                List<string> subroutineTexts = ice?.GetFinalSubroutineTextList();
                // Skips entries whose ice is null or whose index falls outside that ice's
                // subroutine text list.
                if (subroutineTexts != null && index >= 0 && index < subroutineTexts.Count)
                {
                    texts.Add(subroutineTexts[index]);
                    candidates.Add((ice, index));
                }
            }

            // (null, -1) signals that no subroutine could be resolved.
            if (texts.Count == 0)
            {
                return (null, -1);
            }

            // Certainty-based selection is used only when the ice being encountered is the card
            // whose ability is being resolved.
            if (data.GameState.GetEncounteredIce() == data.AbilityInvocationData.SourceCard)
            {
                StrategySubroutineSelector.EtrCertainty certainty = StrategySubroutineSelector.EtrCertainty.Definite;
                // Certainty drops from Definite to None when an upcoming unbroken subroutine
                // matches the given text and another Code Gate has a definite end-the-run
                // subroutine.
                if (IsUpcomingUnbrokenSubroutine(data.GameState, "resolve 1 subroutine on")
                    && IsDefiniteEtrSubroutineOnOtherIce(data.GameState, data.AbilityInvocationData.SourceCard, Subtype.CodeGate))
                {
                    certainty = StrategySubroutineSelector.EtrCertainty.None;
                }

                int bestIndex = StrategySubroutineSelector.ChooseBestSubroutineIndex(data.GameState, texts, certainty, true, null);
                // A negative index means the selector made no pick, so control falls through to
                // the Undefined-certainty fallback.
                if (bestIndex >= 0)
                {
                    return candidates[bestIndex];
                }
            }

            // The fallback index is used directly, so it must lie within the range of texts. texts
            // is non-empty here because of the earlier return.
            return candidates[StrategySubroutineSelector.ChooseBestSubroutineIndex(data.GameState, texts, StrategySubroutineSelector.EtrCertainty.Undefined, false, null)];
        }

        /// <summary>
        /// The old action must target no server or a remote server and must not be ICE. Its Card2
        /// must equal what GetBestCardToConceal picks from HQ once the new action's Card1 is left
        /// out.
        /// </summary>
        internal static bool IsBestConcealSwap(ActionReplacementHintData data)
        {
            return (data.OldAction.Server == null || data.OldAction.Server is RemoteServer)
                && data.OldAction.Card1.Info.Type != CardType.ICE
                && GetBestCardToConceal(data.GameState.HQ.Hand.Where(c => c != data.NewAction.Card1).ToList()) == data.NewAction.Card2;
        }

        internal static bool IsForActionReplacement3(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.ActionReplacement);

        internal static bool CorpCannotAdvance3(AvailableActionsActionSpecificForPurposesHintData data)
            => data.GameState.GetRemainingClicks(PlayerSide.Corporation) < 1
               || data.GameState.GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Advance, data.ThisCard, null) < 1;

        internal static bool IsActivateAction(ActionReplacementHintData data) => data.NewAction.Type == PlayerActionType.Activate;

        internal static bool IsActivateAction2(ActionReplacementHintData data) => data.NewAction.Type == PlayerActionType.Activate;

        /// <summary>
        /// Scores 4 if the card holds any agenda counters, else 0.
        /// </summary>
        internal static int AgendaCounterValue(CardSpecificHintData data) => data.ThisCard.AgendaCounters > 0 ? 4 : 0;

        internal static PlayerActionType SelectTriggerAction6(CardSpecificAvailableActionsHintData data) => PlayerActionType.SelectTrigger;

        internal static bool IsForCreditEconomyAction3(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.CreditEconomyAction);

        /// <summary>
        /// Exactly one tag, not one or more, or at least 5 base Runner credits.
        /// </summary>
        internal static bool IsTaggedOnceOrRunnerRich(AvailableActionsActionSpecificForPurposesHintData data)
            => data.GameState.Tags == 1 || data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner) >= 5;

        /// <summary>
        /// Option 1 only with two or more tags; zero or one tag gives 0.
        /// </summary>
        internal static int ChooseByTags(SimpleChoiceForAbilityHintData data) => data.GameState.Tags > 1 ? 1 : 0;

        /// <summary>
        /// Computes floor(Runner base credits / 5), caps it at Maximum, then raises it to Minimum.
        /// 17 credits with a range of 0 to 2 gives 3, then 2, then 2. Because Math.Max is applied
        /// last, Minimum wins if it exceeds Maximum.
        /// </summary>
        internal static int ChooseCreditFifths(NumericChoiceForAbilityHintData data)
            => (int)Math.Max(data.Minimum, Math.Min(data.Maximum, Math.Floor(data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner) / 5.0)));

        internal static bool IsForTagPunishment(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.TagPunishment);

        internal static bool RunnerHasGrip(CardSpecificHintData data) => data.GameState.GripCountForRevealOrTrash > 0;

        internal static bool RunnerHasSeveralGripCards(ActionReplacementHintData data) => data.GameState.GripCountForRevealOrTrash > 1;

        internal static bool IsForDamageOrReplacement(AvailableActionsActionSpecificForPurposesHintData data)
            => data.ForPurposes.Contains(For.DamageOperation) || data.ForPurposes.Contains(For.ActionReplacement);

        /// <summary>
        /// Scores 2 when the server root has a face-up agenda, else 0.
        /// </summary>
        internal static int FaceUpAgendaInRootValue(CardSpecificServerHintData data)
            => data.Server.Root.Any(c => c.Info.Type == CardType.Agenda && c.CardState == CardState.FaceUp) ? 2 : 0;

        /// <summary>
        /// Reference equality: true when a card targets itself.
        /// </summary>
        internal static bool IsSelfTarget(TargetCardHintData data) => data.SourceCard == data.TargetCard;

        internal static bool CorpCannotAdvance4(AvailableActionsActionSpecificForPurposesHintData data)
            => data.GameState.GetRemainingClicks(PlayerSide.Corporation) < 1
               || data.GameState.GetTotalCreditsForExpenditure(PlayerSide.Corporation, SpendingType.Advance, data.ThisCard, null) < 1;

        internal static bool IsForCreditEconomyAction4(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.CreditEconomyAction);

        internal static PlayerActionType SelectTriggerAction7(CardSpecificAvailableActionsHintData data) => PlayerActionType.SelectTrigger;

        internal static int ConstantThree(CardSpecificHintData data) => 3;

        internal static bool IsForReplacementOrFastAdvance(AvailableActionsActionSpecificForPurposesHintData data)
            => data.ForPurposes.Contains(For.ActionReplacement) || data.ForPurposes.Contains(For.FastAdvanceNow);

        /// <summary>
        /// True when the old action installs ICE onto a server that already has more than one piece
        /// of ice. A null server gives false through the null-conditional.
        /// </summary>
        internal static bool IsIceOnProtectedServer(ActionReplacementHintData data)
            => data.OldAction.Card1.Info.Type == CardType.ICE && data.OldAction.Server?.Ice.Count > 1;

        /// <summary>
        /// Accepts every replacement unconditionally.
        /// </summary>
        internal static bool AlwaysReplace(ActionReplacementHintData data) => true;

        internal static bool IsForDamageOperation(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.DamageOperation);

        /// <summary>
        /// Threat level 4 or higher.
        /// </summary>
        internal static bool IsHighThreat(CardSpecificHintData data) => data.GameState.GetThreatLevel() >= 4;

        internal static bool IsOnCurrentServer2(AvailableActionsActionSpecificForPurposesHintData data) => data.ThisCard.Server == data.GameState.CurrentServer;

        /// <summary>
        /// The target must be the card currently being accessed, and no trash with reason Access
        /// may have happened yet this turn.
        /// </summary>
        internal static bool IsUntrashedAccessedCard(TargetCardHintData data)
            => data.TargetCard == data.GameState.AccessedCard
               && data.GameState.TurnHistory.None<TrashRecord>(tr => tr.Reason == TrashReason.Access);

        /// <summary>
        /// Doubles the virus count: 3 counters score 6.
        /// </summary>
        internal static int DoubleVirusCounters(CardSpecificHintData data) => data.ThisCard.VirusCounters * 2;

        internal static bool HasThreeVirusCounters(AvailableActionsActionSpecificForPurposesHintData data) => data.ThisCard.VirusCounters >= 3;

        internal static bool IsVirusReplacement(ActionReplacementHintData data) => data.OldAction.Card1.GetFinalSubtypes().Contains(Subtype.Virus);

        internal static bool HasVirusInGrip(CardSpecificHintData data)
            => data.GameState.GetGripForPlayOrInstall().Any(c => c.GetFinalSubtypes().Contains(Subtype.Virus));

        /// <summary>
        /// Returns null when no InstallRunner action is available.
        /// </summary>
        internal static AvailableActionModel FirstRunnerInstall(AvailableActionsHintData data)
            => data.AvailableActionModels.FirstOrDefault(a => a.Type == PlayerActionType.InstallRunner);

        internal static bool IsForAdditionalRunPotential3(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.AdditionalRunPotential);

        /// <summary>
        /// Reference comparison with the HQ server object gives 1 for HQ and 0 for any other
        /// server.
        /// </summary>
        internal static double HqServerValue(CardSpecificAvailableActionsServerHintData data) => data.Server == data.GameState.HQ ? 1 : 0;

        /// <summary>
        /// Uses the first rig card titled "Pennyshaver" and returns its credits plus one, so 2
        /// hosted credits give 3. Without it the result is 1.
        /// </summary>
        internal static int PennyshaverCreditsPlusOne(CardSpecificHintData data)
        {
            if (data.GameState.Rig.FirstOrDefault(c => c.Info.Title == "Pennyshaver") != null)
            {
                return data.GameState.Rig.First(c => c.Info.Title == "Pennyshaver").Credits + 1;
            }

            return 1;
        }

        internal static bool HasCredits(AvailableActionsActionSpecificForPurposesHintData data) => data.ThisCard.Credits > 0;

        /// <summary>
        /// Delegates to TurnHistory.SuccessfulRun for this turn's record.
        /// </summary>
        internal static bool HadSuccessfulRun(AvailableActionsActionSpecificForPurposesHintData data) => data.GameState.TurnHistory.SuccessfulRun();

        internal static bool IsForAdditionalRunPotential4(AvailableActionsActionSpecificForPurposesHintData data) => data.ForPurposes.Contains(For.AdditionalRunPotential);

        /// <summary>
        /// True for any Runner click count except exactly 2, including 0, 1 and 3.
        /// </summary>
        internal static bool RunnerClicksNotTwo(AvailableActionsActionSpecificForPurposesHintData data) => data.GameState.GetRemainingClicks(PlayerSide.Runner) != 2;
    }
}
