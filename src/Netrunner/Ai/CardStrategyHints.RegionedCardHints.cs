/*
 * Supplies card-specific decision hooks for an AI player. Each private method takes a hint data
 * object carrying the game state and the card, server, options or action in question. It answers
 * with a yes/no work check, a numeric value, an option index or chosen cards. Most hooks delegate
 * to shared helpers on the same partial class, such as trash selection, the credit-versus-card
 * economy preference and cached server potential or run damage, and return constants from
 * CorpStrategyParameters or RunnerStrategyParameters. Simple-choice hooks return an index into the
 * offered options; some return -1 when AreNewTreesAllowed is false.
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
        #region Caduceus
        private List<CardInstance> CaduceusChoiceOfTrashVictims(CardChoiceForAbilityHintData data)
        {
            // Passes 2 and -1 as the two count arguments of GetBestTrashChoices, whereas
            // ChooseCardsToTrashUpToMax passes the same clamped count for both.
            return GetBestTrashChoices(data.GameState, data.CardInstances, PlayerSide.Corporation, 2, -1, ChooseCardsRequestReason.None);
        }
        #endregion Caduceus

        #region Chiyashi (Ice Trap)
        /// <summary>
        /// Every check must pass for a true result: the card is installed, no Ambush card sits in
        /// its server root, at least one other card is in the server or root, and HQ holds at least
        /// two non-agenda cards. For example, a hand of one agenda and one operation counts only 1
        /// non-agenda card, so the result is false.
        /// </summary>
        internal static bool IsChaiyashiActive(CGameState gameState, CardInstance ThisCard)
        {
            if (!ThisCard.IsInstalled()) return false;
            if (ThisCard.Server.Root.Any(c => c.GetFinalSubtypes().Contains(Subtype.Ambush))) return false;
            if (!ThisCard.Server.GetCardsInServerOrRoot().Any(c => c != ThisCard)) return false;
            if (gameState.HQ.Hand.Count(c => c.Info.Type != CardType.Agenda) < 2) return false;
            return true;
        }
        #endregion Chiyashi (Ice Trap)

        #region Offworld Office
        private int OffworldOfficeOneChoiceOrAnother(SimpleChoiceForAbilityHintData data)
        {
            // Picks option 1 only when the preference (arguments 2, 2, 0, 0) comes back as
            // CardEconomy; any other result selects option 0.
            return GetPreferenceCreditOrCardEconomy(data.GameState, PlayerSide.Corporation, 2, 2, 0, 0) != For.CardEconomy ? 0 : 1;
        }
        #endregion Offworld Office

        private bool ArchivesToRnDActionWorkCheck(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Passes when at least one Archives discard card is judged worth moving to R&D and the
            // action's server is not the scoring server.
            return GetBestCardsToMoveFromArchivesToRnD(data.GameState, data.GameState.Archives.Discard, true, 0, 2, true).Count > 0 && !IsScoringServer(data.GameState, data.AvailableAction.Server);
        }

        /// <summary>
        /// Shares its whole decision with SecondApproachWorkCheck through TheFutureIsNowWorkValue.
        /// </summary>
        private bool FirstApproachWorkCheck(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return TheFutureIsNowWorkValue(data);
        }

        private bool SecondApproachWorkCheck(AvailableActionsActionSpecificForPurposesHintData data)
        {
            return TheFutureIsNowWorkValue(data);
        }

        private List<CardInstance> ArchivesToRnDChoice(CardChoiceForAbilityHintData data)
        {
            return GetBestCardsToMoveFromArchivesToRnD(data.GameState, data.CardInstances, true, 0, 2, false);
        }

        #region The Future is Now
        /// <summary>
        /// Checks in order: approaching this card's own server, R&amp;D, or Archives with a
        /// non-empty discard, and finally a card-economy purpose during the Corporation's turn. For
        /// example, approaching Archives with an empty discard skips that check and falls through
        /// to the economy check.
        /// </summary>
        private bool TheFutureIsNowWorkValue(AvailableActionsActionSpecificForPurposesHintData data)
        {
            if (IsApproachingSpecificServer(data.GameState, data.ThisCard.Server))
            {
                return true;
            }
            if (IsApproachingSpecificServer(data.GameState, data.GameState.RnD))
            {
                return true;
            }
            if (IsApproachingSpecificServer(data.GameState, data.GameState.Archives) && data.GameState.Archives.Discard.Count > 0)
            {
                return true;
            }
            if (data.ForPurposes.Contains(For.CardEconomy) && GetPlayerTurn(data.GameState) == PlayerSide.Corporation)
            {
                return true;
            }
            return false;
        }
        #endregion The Future is Now

        #region Shi.Kyū
        private bool ShiKyūActionWorkCheck(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // The purposes set is tested against whichever economy type the preference helper
            // returns for arguments 3, 3, 1, 1, so a tagged runner is enough on its own to pass.
            if (data.GameState.IsRunnerTagged() || data.ForPurposes.Contains(GetPreferenceCreditOrCardEconomy(data.GameState, PlayerSide.Corporation, 3, 3, 1, 1)))
            {
                return true;
            }
            return false;
        }
        #endregion Shi.Kyū

        private int CreditOrCardOrThirdOptionChoice(SimpleChoiceForAbilityHintData data)
        {
            // With exactly three options the third one (index 2) is picked without weighing
            // economy. Otherwise index 0 or 1 is mapped from the preference the same way as the
            // other economy choices, here with arguments 3, 3, 0, 0.
            if (data.SimpleOptions.Count == 3)
            {
                return 2;
            }
            return GetPreferenceCreditOrCardEconomy(data.GameState, PlayerSide.Corporation, 3, 3, 0, 0) != For.CardEconomy ? 0 : 1;
        }

        #region Hostèlie
        private int HostèlieChooseNewRun(SimpleChoiceForAbilityHintData data)
        {
            // Nested conditional: -1 when new trees are disallowed, otherwise 0 while the
            // Corporation has clicks left and 1 when it has none.
            return AreNewTreesAllowed ? data.GameState.GetRemainingClicks(PlayerSide.Corporation) > 0 ? 0 : 1 : -1;
        }
        #endregion Hostèlie

        #region AMAZE Amusements
        private double AMAZEAmusementsDefenceValue(CardSpecificServerHintData data)
        {
            // Candidates are the cards in the server or its root plus the HQ hand; a null server
            // contributes an empty list, so only the hand is checked.
            var candidateCards = (data.Server != null ? data.Server.GetCardsInServerOrRoot() : new List<CardInstance>()).Concat(data.GameState.HQ.Hand);
            // Ascending sort with LastOrDefault yields the highest agenda point value, or 0 with
            // no candidates. For example, a best value of 3 with runner score 5 against a winning
            // total of 7 gives 8 >= 7, so the value drops to 0.
            if (candidateCards.Select(c => c.Info.AgendaPoints).OrderBy(num => num).LastOrDefault() + data.GameState.RunnerScore >= data.GameState.GetWinningTotal(PlayerSide.Runner))
            {
                return 0;
            }
            return CorpStrategyParameters.AMAZEAmusementsDefenceValue;
        }
        #endregion AMAZE Amusements

        #region Government Contracts
        private bool GovernmentContractsActionWorkCheck(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Passes when the action's server is the scoring server, or it is non-empty and its
            // agendas at least match its non-agendas. For example, one agenda beside one upgrade
            // gives 1 >= 1 and passes.
            if (IsScoringServer(data.GameState, data.AvailableAction.Server) || (data.AvailableAction.Server != null && data.AvailableAction.Server.GetCardsInServerOrRoot().Count > 0 && data.AvailableAction.Server.GetCardsInServerOrRoot().Count(c => c.Info.Type == CardType.Agenda) >= data.AvailableAction.Server.GetCardsInServerOrRoot().Count(c => c.Info.Type != CardType.Agenda)))
            {
                // Even when the server qualifies, the check fails if any root card carries the
                // listed title.
                return !data.AvailableAction.Server.Root.Any(c => c.Info.Title == "AMAZE Amusements");
            }

            return false;
        }
        #endregion Government Contracts

        private bool UpgradeDefendsAgendaWorkCheck(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Only a run approaching a server with this upgrade counts, and then only if the run's
            // server or root holds an agenda.
            if (IsApproachingServerWithUpgrade(data.GameState, data.ThisCard))
            {
                return GetRunServer(data.GameState).GetCardsInServerOrRoot().Any(c => c.Info.Type == CardType.Agenda);
            }
            return false;
        }

        #region ZEIROS (ICE)
        private CardInstance ZEIROSIceDeath(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation, false, ChooseCardsRequestReason.None, false);
        }
        #endregion ZEIROS (ICE)

        #region Zagrebian Sieve
        private bool ZagrebianSievePreTurnUse(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // Needs at least one advancement token and the Corporation pre-turn window; outside
            // that window the check always fails.
            if (data.ThisCard.AdvancementTokens <= 0) return false;
            if (data.GameState.HACK_GetTimingEngine().GetTurnState() != TurnState.CorpPreTurnBeginsWindow) return false;
            // Fires when tokens exceed GripCountForRevealOrTrash or the server's protection is
            // weak. For example, 3 tokens against a grip count of 2 passes.
            if (data.ThisCard.AdvancementTokens > data.GameState.GripCountForRevealOrTrash || IsServerProtectionWeak(data.GameState, data.ThisCard.Server, PlayerSide.Corporation))
            {
                return true;
            }

            return false;
        }
        #endregion Zagrebian Sieve

        private int AgendaServerAccessChoice(SimpleChoiceForAbilityHintData data)
        {
            if (!AreNewTreesAllowed)
            {
                return -1;
            }
            var serverCards = data.GameState.CurrentServer.GetCardsInServerOrRoot();
            // If no offered option has Item1 equal to 0, option 1 is the only sensible pick.
            if (!data.SimpleOptions.Any(s => s.Item1 == 0))
            {
                return 1;
            }
            // Picks 1 when the current server holds an agenda and is either not central or holds
            // only agendas. A remote with one agenda gives 1; a central server with an agenda and
            // a non-agenda gives 0.
            if ((!(data.GameState.CurrentServer is CentralServer) || !serverCards.Any(c => c.Info.Type != CardType.Agenda)) && serverCards.Any(c => c.Info.Type == CardType.Agenda))
            {
                return 1;
            }
            return 0;
        }

        private CardInstance SecondCorpTrashChoice(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation, false, ChooseCardsRequestReason.None, false);
        }

        private CardInstance ThirdCorpTrashChoice(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Corporation, false, ChooseCardsRequestReason.None, false);
        }

        private bool ShouldMoveCardToHQForAgendaServer(CardSpecificServerHintData data)
        {
            // Only servers whose root already holds an agenda qualify. For those, the result is
            // whether R&D holds a non-agenda card worth moving to HQ given the current hand.
            if (data.Server != null && data.Server.Root.Any(c => c.Info.Type == CardType.Agenda))
            {
                return GetBestNonAgendaCardToMoveToHQOrNull(data.GameState, data.GameState.RnD.Deck, true, data.GameState.HQ.Hand.ToList(), true) != null;
            }
            return false;
        }

        #region Malapert Data Vault
        private double MalapertDataVaultAbilityUseValue(CardSpecificServerHintData data)
        {
            return CorpStrategyParameters.MalapertDataVaultAbilityUseValue;
        }
        #endregion Malapert Data Vault

        #region Historic Renovation
        private CardInstance HistoricRenovationChoiceOfMover(CardChoiceForAbilityHintData data)
        {
            // Unlike ShouldMoveCardToHQForAgendaServer, this passes no hand list and false for the
            // final flag, choosing among the offered cards only.
            return GetBestNonAgendaCardToMoveToHQOrNull(data.GameState, data.CardInstances, true, null, false);
        }
        #endregion Historic Renovation

        private AvailableActionModel BestIceToRezChoice(AvailableActionsHintData data)
        {
            return GetBestICEToRez(data, null);
        }

        private PlayerActionType DrawTwoTriggerChoice(CardSpecificAvailableActionsHintData data)
        {
            // Triggers the draw when drawing 2 helps the Corporation now; otherwise passes
            // priority.
            return IsDrawEffectHelpfulRightNow(data.GameState, PlayerSide.Corporation, 2, 0, 0) ? PlayerActionType.SelectTrigger : PlayerActionType.PassPriority;
        }

        private bool CreditEconomyInstallWorkCheck(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // The three alternatives are grouped, so the reserved-server exclusion applies to
            // every one of them, including a card played from Archives.
            return (data.ForPurposes.Contains(For.CreditEconomyAction) || !IsSufficientEconomy(data.GameState, PlayerSide.Corporation, false, 0) || data.ThisCard.Zone == CardInstanceZoneType.Archives) && !IsReservedServer(data.GameState, data.AvailableAction.Server);
        }

        #region Chain Reaction
        private double ChainReactionServerRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            var centralServer = data.Server as CentralServer;
            // Only a central server not yet successfully run this turn can gain potential; remotes
            // and already-run centrals score 0.
            if (centralServer == null || HasServerBeenSuccessfullyRunThisTurn(data.GameState, centralServer))
            {
                return 0;
            }
            // Fewer than two installed Corporation cards also yields 0.
            if (data.GameState.GetInstalledCorpCards().Count < 2)
            {
                return 0;
            }
            var runCentralServers = 0;
            var unrunCentralServers = 0;
            // Counts run and unrun central servers. Any unrun central with cached run damage above
            // 0 makes the whole value 0.
            foreach (var server in data.GameState.Servers.Where(s => s is CentralServer))
            {
                if (HasServerBeenSuccessfullyRunThisTurn(data.GameState, server))
                {
                    runCentralServers++;
                }
                else
                {
                    unrunCentralServers++;
                    if (GetCachedRunDamageOrFallback(server, 0) > 0)
                    {
                        return 0;
                    }
                }
            }
            // The runner needs more clicks than unrun centrals. For example, 2 run, 1 unrun and 2
            // runner clicks gives 2 > 1, so the result is 2 × ChainReactionRunPotential. The
            // target is itself unrun, so at least one click is always required.
            if (data.GameState.GetRemainingClicks(PlayerSide.Runner) <= unrunCentralServers)
            {
                return 0;
            }
            return runCentralServers * RunnerStrategyParameters.ChainReactionRunPotential;
        }
        #endregion Chain Reaction

        private List<CardInstance> ChooseCardsToTrashUpToMax(CardChoiceForAbilityHintData data)
        {
            // Clamps to the cards on offer and passes that count as both arguments, so exactly
            // that many are requested.
            var count = Math.Min(data.MaxToChoose, data.CardInstances.Count);
            return GetBestTrashChoices(data.GameState, data.CardInstances, data.ChoosingPlayer, count, count, ChooseCardsRequestReason.None);
        }

        #region Take a Dive
        private double TakeADiveServerRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            // Scores only HQ or R&D whose protection the runner already knows and that have at
            // least one piece of ice.
            return (data.Server is HQ || data.Server is RnD) && IsServerProtectionKnownToRunner(data.Server) && data.Server.Ice.Any() ? RunnerStrategyParameters.TakeADiveRunPotential : 0;
        }
        #endregion Take a Dive

        #region Tungsten Tailor
        private double TungstenTailorServerRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // Requires ice on the server and at least one installed icebreaker.
            return data.Server.Ice.Count > 0 && data.GameState.InstalledIcebreakers().Count > 0 ? RunnerStrategyParameters.TungstenTailorRunAssistance : 0;
        }
        #endregion Tungsten Tailor

        internal static bool IsUninstalledUniqueConnectionOrCompanion(CGameState gameState, CardInstance cardToCheck)
        {
            // Only a unique resource with no copy installed yet is considered, and then only if it
            // has the Connection or Companion subtype.
            if (cardToCheck.Info.IsUnique && cardToCheck.Info.Type == CardType.Resource && !IsUniqueCopyAlreadyInstalled(gameState, cardToCheck))
            {
                return cardToCheck.GetFinalSubtypes().Any(s => s == Subtype.Connection || s == Subtype.Companion);
            }
            return false;
        }

        #region Nurse Hanh
        private double NurseHanhServerRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            var archives = data.Server as Archives;
            // Requires Archives with at least two face-down discards and a Stack of at least two
            // cards.
            if (archives == null || archives.Discard.Count(ci => ci.CardState == CardState.FaceDown) < 2 || data.GameState.Stack.Count < 2)
            {
                return 0;
            }
            // The value doubles when the runner's current overdraw is negative.
            return RunnerStrategyParameters.NurseHanhRunPotential * (GetCurrentOverDraw(data.GameState, PlayerSide.Runner) < 0 ? 2 : 1);
        }
        #endregion Nurse Hanh

        #region Kompromat
        private double KompromatServerRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            if (!IsServerProtectionKnownToRunner(data.Server) || data.Server.Ice.Count <= 0)
            {
                return 0;
            }
            // Uses the lowest estimated trash value among the server's ice; the Count check above
            // keeps First from running on an empty list.
            var lowestIceValue = data.Server.Ice.Select(c => GetRoughEstimatedValueOfRunnerTrashingCorpCard(data.GameState, c)).OrderBy(v => v).First();
            if (lowestIceValue < RunnerStrategyParameters.KompromatMinimumIceValue)
            {
                return 0;
            }
            return RunnerStrategyParameters.KompromatRunPotential;
        }
        #endregion Kompromat

        private CardInstance RunnerTrashChoice(CardChoiceForAbilityHintData data)
        {
            return GetBestTrashChoice(data.GameState, data.CardInstances, PlayerSide.Runner, false, ChooseCardsRequestReason.None, false);
        }

        private double KnownHQRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            // A flat 2 for HQ with known protection, otherwise 0.
            return data.Server is HQ && IsServerProtectionKnownToRunner(data.Server) ? 2 : 0;
        }

        #region Psychic Field
        private bool PsychicFieldPayableNow(AvailableActionsActionSpecificForPurposesHintData data)
        {
            // A replacement purpose is always payable; otherwise only while tags stay below the
            // maximum.
            if (data.ForPurposes.Contains(For.ActionReplacement))
            {
                return true;
            }
            return data.GameState.Tags < GetMaxTags(data.GameState);
        }
        private bool PsychicFieldChooseAlternative(ActionReplacementHintData data)
        {
            // Takes the alternative only when over the tag maximum, the old action removes at
            // least that excess, and both actions look affordable.
            var tagsOverMax = GetTagsOverMax(data.GameState);
            return tagsOverMax > 0 && GetActionTagRemoval(data.GameState, data.OldActionModel) >= tagsOverMax && CanProbablyPayForBoth(data.GameState, data.NewActionModel, data.OldActionModel, PlayerSide.Runner);
        }
        #endregion Psychic Field

        private int ExtraAccessForTagChoice(SimpleChoiceForAbilityHintData data)
        {
            var shakeTagCosts = data.GameState.GetShakeTagCosts();
            // A tag is acceptable below the maximum, or exactly at it when the runner has the
            // clicks and base credits to shake one tag.
            var canTakeTag = data.GameState.Tags < GetMaxTags(data.GameState)
                || (GetTagsOverMax(data.GameState) == 0 && data.GameState.GetRemainingClicks(PlayerSide.Runner) >= shakeTagCosts.Clicks && data.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner) >= shakeTagCosts.Credits);
            // Index 0 accepts the extra access only if it reaches at least one new card and the
            // tag can be absorbed; otherwise 1.
            return GetCountExtraNewCardsThatWouldBeAccessed(data.GameState, data.GameState.CurrentServer, 1) > 0 && canTakeTag ? 0 : 1;
        }

        #region Baker
        private double BakerServerRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            return data.Server is HQ || data.Server is RnD ? RunnerStrategyParameters.BakerRunAssistance : 0;
        }

        private double BakerBackdoorThreat(CardSpecificServerHintData data)
        {
            // Zero unless the server is HQ or R&D and this card is active.
            if (!(data.Server is HQ || data.Server is RnD) || !data.ThisCard.IsActive)
            {
                return 0;
            }
            return CanRunnerUseStealthCreditsForCard(data.GameState, data.ThisCard) ? CorpStrategyParameters.BakerBackdoorActualThreat : CorpStrategyParameters.BakerBackdoorHypotheticalThreat;
        }
        #endregion Baker

        #region Tennin
        private int TenninWhoToAccess(SimpleChoiceForAbilityHintData data)
        {
            // Compares cached potentials, with 0 as fallback; ties go to R&D (index 1).
            return GetCachedServerPotentialOrFallback(data.GameState.HQ, 0) > GetCachedServerPotentialOrFallback(data.GameState.RnD, 0) ? 0 : 1;
        }
        #endregion Tennin

        internal static bool CanRunnerUseStealthCreditsForCard(CGameState gameState, CardInstance cardInstance)
        {
            // Works on the session returned by CreateCopy. If the copy's current request offers an
            // Archives run, that run is submitted first, so credit sources are read after choosing
            // it.
            var sessionCopy = gameState.HACK_GetGameSession().CreateCopy();
            var request = sessionCopy.GetCurrentRequest() as AvailableActionsRequest;
            Func<AvailableActionModel, bool> isArchivesRun = aam => aam.Type == PlayerActionType.Run && aam.ServerId == sessionCopy.GameState.Archives.InstanceID;
            if (request != null && request.Actions.Any(isArchivesRun))
            {
                sessionCopy.SubmitResponse(new AvailableActionsResponse { ChosenAction = request.Actions.First(isArchivesRun) }, true);
            }
            // The card is looked up by InstanceID in the copy's own state, not passed as the live
            // instance.
            var creditSources = sessionCopy.GameState.GetLegalCreditSources(PlayerSide.Runner, SpendingType.Use, sessionCopy.GameState.GetInstanceFromId(cardInstance.InstanceID), null);
            return creditSources.Any(s => s.Type == CreditSourceType.Card && sessionCopy.GameState.GetInstanceFromId(s.CardId).GetFinalSubtypes().Contains(Subtype.Stealth));
        }

        private int IceRezzedThisTurnChoice(CardSpecificHintData data)
        {
            // 0 when no ice was rezzed this turn or the runner is already at least one tag over
            // the maximum; otherwise 2.
            if (!data.GameState.TurnHistory.Any<RezRecord>(r => r.RezzedCard.IsIce) || GetTagsOverMax(data.GameState) >= 1)
            {
                return 0;
            }
            return 2;
        }

        private int TagsOverMaxChoice(SimpleChoiceForAbilityHintData data)
        {
            // 0 when not over the tag maximum, 1 when over it.
            return GetTagsOverMax(data.GameState) <= 0 ? 0 : 1;
        }

        #region Aircheck
        private double AircheckServerRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // Assistance counts only while some active card requires stealth credits.
            return GetActiveCardsRequiringStealthCredits(data.GameState).Any() ? RunnerStrategyParameters.AircheckRunAssistance : 0;
        }
        #endregion Aircheck

        private bool HasFreeMemory(CardSpecificHintData data)
        {
            return GetAvailableMemory(data.GameState, null, null) > 0;
        }

        private double BestCardRunAssistance(CardSpecificAvailableActionsServerHintData data)
        {
            // Item2 of the helper's result is the value; the card itself is discarded.
            return GetBestCardAndValueForPurposes(data.GameState, new HashSet<For> { For.RunAssistance }, data.Server, null).Item2;
        }

        private double BestCardAdditionalRunAccess(CardSpecificAvailableActionsServerHintData data)
        {
            return GetBestCardAndValueForPurposes(data.GameState, new HashSet<For> { For.AdditionalRunAccess }, data.Server, null).Item2;
        }

        private double BestCardAdditionalRunPotential(CardSpecificAvailableActionsServerHintData data)
        {
            return GetBestCardAndValueForPurposes(data.GameState, new HashSet<For> { For.AdditionalRunPotential }, data.Server, null).Item2;
        }

        private CardInstance BestCardChoice(CardChoiceForAbilityHintData data)
        {
            // Falls back to the first offered card when no best card is found, so at least one
            // card must be offered.
            return GetBestCardAndValueForPurposes(data.GameState, null, null, data.CardInstances).Item1 ?? data.CardInstances[0];
        }

        private AvailableActionModel InstallFirstCardOrPass(AvailableActionsHintData data)
        {
            // Only the first available action's card is considered for install.
            return GetBestRunnerInstallOrPassPriority(data.GameState, data.AvailableActionModels, new List<CardInstance> { data.AvailableActions[0].Card1 }, false);
        }
    }
}
