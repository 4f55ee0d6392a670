/*
 * Decides, from a pending decision request, the last game state received and the user's settings,
 * whether the client can answer without asking the player. GetAutoResponse returns a ready
 * response, or null to mean the request must be shown to the player. It tries the request kinds in
 * turn: available-action lists (returning Archives cards, passing timing windows, firing reaction
 * triggers), next-access choices in Archives, optional install-trash choices and credit-source
 * selection. Cost ranks credit source types so that payment is drawn from the lowest-ranked kind
 * first. The settings object is also written to: a one-shot stop flag is cleared once it has
 * caused a stop.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Protocol;

namespace Netrunner.Client {
    public static class AutoPass {
        /// <summary>
        /// Each block casts the request to one type, and a block that finds no automatic answer
        /// falls through to the next. A request that matches nothing ends at the final null, so
        /// unknown request kinds always go to the player.
        /// </summary>
        public static DecisionResponse GetAutoResponse(AutoPassRequest autoReq) {
            // Full control mode turns off all automation, so every request reaches the player.
            if (autoReq.Settings.IsInFullControlMode()) {
                return null;
            }

            var request = autoReq.Request;
            if (request == null) {
                Utilities.Log("AutoPass: No valid Decision Request");
                return null;
            }

            // The as-cast gives null for any other request kind, so this whole block is skipped
            // for those.
            var actionsRequest = request as AvailableActionsRequest;
            if (actionsRequest != null) {
                if (autoReq.LastGameStateReceived.WaitReason == WaitReason.AccessAction) {
                    // While a card in Archives is being accessed and neither trash nor steal is
                    // offered, the only thing left to do is return the card, so that is chosen.
                    // First expects a ReturnAccessedCard action to be in the list.
                    if (autoReq.LastGameStateReceived.RunServer != null && autoReq.LastGameStateReceived.AccessedCard.Zone == CardInstanceZoneType.Archives && !actionsRequest.Actions.Any(a => a.Type == PlayerActionType.BasicAccessTrash || a.Type == PlayerActionType.StealAccessedCard)) {
                        return new AvailableActionsResponse { ChosenAction = actionsRequest.Actions.First(a => a.Type == PlayerActionType.ReturnAccessedCard) };
                    }
                }

                // In a timing window the default is to pass. Only the first matching branch below
                // runs, and it may clear shouldPass. If no pass action is offered, nothing is
                // chosen here and the request ends up with the player.
                if (autoReq.LastGameStateReceived.WaitReason == WaitReason.TimingWindow) {
                    // If we can pass, see if we should stop
                    var passAction = actionsRequest.Actions.FirstOrDefault(a => a.Type == PlayerActionType.PassPriority);
                    if (passAction != null) {
                        var shouldPass = true;

                        // True in the window before the corporation's turn begins, while the
                        // corporation holds priority.
                        var corpTurnBegin = autoReq.LastGameStateReceived.TurnState == TurnState.CorpPreTurnBeginsWindow && autoReq.LastGameStateReceived.WaitPlayer == PlayerSide.Corporation;
                        // A movement paid-ability window with no ice left in the run, which the
                        // branch below treats as the approach to the server just before access.
                        var runApproached = autoReq.LastGameStateReceived.RunState == RunState.Movement_PaidAbility2 && autoReq.LastGameStateReceived.IceRemainingInRun == 0;
                        if (corpTurnBegin) {
                            // Start of the corp turn
                            switch (autoReq.Settings.CalculateStopToRezAtStartOfTurn()) {
                                // The setting has three levels. Always stops every time. Bluff
                                // stops whenever any installed server card is unrezzed, whether or
                                // not a rez is actually offered. IfPossible stops only when an
                                // action other than the pass is available.
                                case StopType.Always:
                                    Utilities.Log("Stopping at SOT because ALWAYS");
                                    shouldPass = false;
                                    break;
                                case StopType.Bluff:
                                    if (autoReq.LastGameStateReceived.Servers.Any(server => server.Installed.Any(card => card.CardState != CardState.Rezzed))) {
                                        Utilities.Log("Stopping at SOT because BLUFF and unrezzed card");
                                        shouldPass = false;
                                    }

                                    break;
                                case StopType.IfPossible:
                                    // The pass is one entry in the list, so a count above one
                                    // means some other action exists. For example, [Pass, Rez]
                                    // gives a count of 2, which causes a stop.
                                    if (actionsRequest.Actions.Count > 1) {
                                        Utilities.Log("Stopping at SOT because SMART and non-pass action");
                                        shouldPass = false;
                                    }

                                    break;
                            }

                            // Whatever the setting says, any action that is neither a pass nor a
                            // rez forces a stop. The setting therefore only governs windows where
                            // rezzing is the only alternative to passing.
                            if (actionsRequest.Actions.Any(aa => aa.Type != PlayerActionType.PassPriority && aa.Type != PlayerActionType.Rez)) {
                                Utilities.Log("Stopping at SOT because non-pass non-rez action");
                                shouldPass = false;
                            }
                        } else if (autoReq.LastGameStateReceived.RunState == RunState.Initiation_PaidAbility && autoReq.LastGameStateReceived.WaitPlayer == PlayerSide.Corporation) {
                            // Run initiation
                            switch (autoReq.Settings.CalculateStopToRezDuringInitiation()) {
                                // The same three-level rule as at the start of the turn, driven by
                                // the run-initiation setting.
                                case StopType.Always:
                                    Utilities.Log("Stopping at INITIATION because ALWAYS");
                                    shouldPass = false;
                                    break;
                                case StopType.Bluff:
                                    if (autoReq.LastGameStateReceived.Servers.Any(server => server.Installed.Any(card => card.CardState != CardState.Rezzed))) {
                                        Utilities.Log("Stopping at INITIATION because BLUFF and unrezzed card");
                                        shouldPass = false;
                                    }

                                    break;
                                case StopType.IfPossible:
                                    if (actionsRequest.Actions.Count > 1) {
                                        Utilities.Log("Stopping at INITIATION because SMART and non-pass action");
                                        shouldPass = false;
                                    }

                                    break;
                            }

                            if (actionsRequest.Actions.Any(aa => aa.Type != PlayerActionType.PassPriority && aa.Type != PlayerActionType.Rez)) {
                                Utilities.Log("Stopping at INITIATION because non-pass non-rez action");
                                shouldPass = false;
                            }
                        } else if (autoReq.LastGameStateReceived.RunState == RunState.ApproachIce_Window_RezIce && autoReq.LastGameStateReceived.WaitPlayer == PlayerSide.Corporation) {
                            // Approaching ICE
                            var approachedIce = autoReq.LastGameStateReceived.GetApproachedIce();
                            // Two settings are combined here: this one judges the approached ice
                            // itself, and the next one judges the other server cards. Either of
                            // them can cause a stop.
                            switch (autoReq.Settings.CalculateStopToRezIceWhenApproaching()) {
                                case StopType.Always:
                                    Utilities.Log("Stopping at ICE REZ because ALWAYS");
                                    shouldPass = false;
                                    break;
                                case StopType.Bluff:
                                    // Bluff here looks only at the approached ice, not at the
                                    // servers.
                                    if (approachedIce.CardState != CardState.Rezzed) {
                                        Utilities.Log("Stopping at ICE REZ because BLUFF and approached ICE is unrezzed");
                                        shouldPass = false;
                                    }

                                    break;
                                case StopType.IfPossible:
                                    // A stop happens only if a Rez action targets this ice's
                                    // instance id. Rezzes of other cards are left to the second
                                    // switch.
                                    if (actionsRequest.Actions.Any(action => action.Type == PlayerActionType.Rez && action.Card1Id == approachedIce.InstanceId)) {
                                        Utilities.Log("Stopping at ICE REZ because SMART and ICE can be rezzed");
                                        shouldPass = false;
                                    }

                                    break;
                            }

                            switch (autoReq.Settings.CalculateStopToRezServerCardWhenApproachingIce()) {
                                case StopType.Always:
                                    Utilities.Log("Stopping at ICE REZ because ALWAYS");
                                    shouldPass = false;
                                    break;
                                case StopType.Bluff:
                                    if (autoReq.LastGameStateReceived.Servers.Any(server => server.Installed.Any(card => card.CardState != CardState.Rezzed))) {
                                        Utilities.Log("Stopping at ICE REZ because BLUFF and unrezzed card in a server");
                                        shouldPass = false;
                                    }

                                    break;
                                case StopType.IfPossible:
                                    // Any non-pass action counts here, including a rez of the
                                    // approached ice itself.
                                    if (actionsRequest.Actions.Count > 1) {
                                        Utilities.Log("Stopping at ICE REZ because SMART and non-pass action");
                                        shouldPass = false;
                                    }

                                    break;
                            }

                            if (actionsRequest.Actions.Any(aa => aa.Type != PlayerActionType.PassPriority && aa.Type != PlayerActionType.Rez)) {
                                Utilities.Log("Stopping at ICE REZ because non-pass non-rez action");
                                shouldPass = false;
                            }
                        } else if (runApproached && autoReq.LastGameStateReceived.WaitPlayer == PlayerSide.Corporation) {
                            // Approaching server - about to access
                            switch (autoReq.Settings.CalculateStopToRezBeforeAccess()) {
                                // The same three-level rule again, using the setting for rezzing
                                // before access.
                                case StopType.Always:
                                    Utilities.Log("Stopping at APPROACH SERVER because ALWAYS");
                                    shouldPass = false;
                                    break;
                                case StopType.Bluff:
                                    if (autoReq.LastGameStateReceived.Servers.Any(server => server.Installed.Any(card => card.CardState != CardState.Rezzed))) {
                                        Utilities.Log("Stopping at APPROACH SERVER because BLUFF and unrezzed card in a server");
                                        shouldPass = false;
                                    }

                                    break;
                                case StopType.IfPossible:
                                    if (actionsRequest.Actions.Count > 1) {
                                        Utilities.Log("Stopping at APPROACH SERVER because SMART and non-pass action");
                                        shouldPass = false;
                                    }

                                    break;
                            }

                            if (actionsRequest.Actions.Any(aa => aa.Type != PlayerActionType.PassPriority && aa.Type != PlayerActionType.Rez)) {
                                Utilities.Log("Stopping at APPROACH SERVER because non-pass non-rez action");
                                shouldPass = false;
                            }
                        } else if (autoReq.LastGameStateReceived.EncounteredCard != null && autoReq.LastGameStateReceived.WaitPlayer == PlayerSide.Runner) {
                            // Runner does stuff just after encountering something - stop when there is stuff
                            var allSubsBroken = autoReq.LastGameStateReceived.BrokenSubroutines.AllTrue();

                            // In the runner's window after an encounter, the default pass is
                            // overridden. The client passes only if the setting allows it and
                            // every subroutine is broken; in every other case it stops.
                            if ((autoReq.Settings.PassRunnerEncounterWindowWhenAllSubsBroken && (allSubsBroken))) {
                                shouldPass = true;
                            }
                            else {
                                shouldPass = false;
                            }
                        }
                        else if (autoReq.LastGameStateReceived.WaitPlayer == PlayerSide.Runner) {
                            // In other runner windows, any offered action that belongs to a card
                            // that is not an icebreaker causes a stop. Actions whose Card1Id finds
                            // no card, and icebreaker abilities, leave the pass in place. For
                            // example, Pass plus an icebreaker ability passes.
                            foreach (var act in actionsRequest.Actions) {
                                var cci = autoReq.LastGameStateReceived.GetCardInstanceById(act.Card1Id);
                                if (cci != null && !cci.Subtypes.Contains(Subtype.Icebreaker)) {
                                    Utilities.Log("Stopping because non-icebreaker runner ability");
                                    shouldPass = false;
                                }
                            }
                        } else if (actionsRequest.Actions.Any(aa => aa.Type == PlayerActionType.Score)) {
                            Utilities.Log("Stopping because scorable agenda");
                            shouldPass = false;
                        } else if (autoReq.Settings.AlwaysStopToRezNewInstall && autoReq.LastGameStateReceived.WaitPlayer == PlayerSide.Corporation && autoReq.Settings.StopAtNextRezWindow) {
                            Utilities.Log("Stopping to allow rez of newly installed card");
                            shouldPass = false;
                            autoReq.Settings.StopAtNextRezWindow = false;
                        }

                        // When shouldPass is false, control falls past the reaction-window check,
                        // because the wait reason differs, and reaches the final null, so the
                        // player decides.
                        if (shouldPass) {
                            return new AvailableActionsResponse { ChosenAction = passAction };
                        }
                    }
                }

                // Triggers are automated only when every offered action is a trigger selection or
                // a pass. Any other kind of action leaves the choice to the player.
                if (autoReq.LastGameStateReceived.WaitReason == WaitReason.ReactionWindow) {
                    if (actionsRequest.Actions.All(a => a.Type == PlayerActionType.SelectTrigger || a.Type == PlayerActionType.PassPriority)) {
                        // Candidates are the mandatory triggers, plus assumed triggers when the
                        // setting allows them. Optional triggers that are not assumed are never
                        // chosen automatically.
                        var nonPasses = actionsRequest.Actions.Where(a => a.IsMandatoryTrigger || (a.IsAssumedTrigger && autoReq.Settings.AutomaticallyUseAssumedTriggers)).ToList();

                        if (autoReq.Settings.AutoTriggerType == AutoTriggerType.Always) {
                            // AutoTrigger no matter what
                            if (nonPasses.Any()) {
                                // Triggers with a known step come before those with None, then
                                // they are ordered by the step enum and then by card id. For
                                // example, [id 3 with step None, id 7 with a step] picks id 7.
                                var ret = nonPasses.OrderBy(a => a.AutoTriggerStep != AutoTriggerStep.None ? 0 : 1).ThenBy(a => a.AutoTriggerStep).ThenBy(a => a.Card1Id).First();
                                return new AvailableActionsResponse { ChosenAction = ret };
                            }
                        } else if (autoReq.Settings.AutoTriggerType == AutoTriggerType.BestGuess) {
                            // BestGuess goes on only if every offered trigger is a candidate,
                            // which means no optional trigger is waiting for a choice.
                            if (nonPasses.Count == actionsRequest.Actions.Count(a => a.Type == PlayerActionType.SelectTrigger)) {
                                // When steps that need, lose and gain credits all appear together,
                                // nothing is chosen and the player decides.
                                if (!(nonPasses.Any(aa => aa.AutoTriggerStep == AutoTriggerStep.NeedCredits) && nonPasses.Any(aa => aa.AutoTriggerStep == AutoTriggerStep.LoseCredits) && nonPasses.Any(aa => aa.AutoTriggerStep == AutoTriggerStep.GainCredits))) {
                                    // All available actions are known
                                    if (nonPasses.All(aa => aa.AutoTriggerStep != AutoTriggerStep.None)) {
                                        var ret = nonPasses.OrderBy(a => a.AutoTriggerStep).ThenBy(a => a.Card1Id).First();
                                        return new AvailableActionsResponse { ChosenAction = ret };
                                    }
                                }
                            }
                        }
                    }
                }
            }

            var nextAccessRequest = request as ChooseNextAccessRequest;
            if (nextAccessRequest != null) {
                // This reads RunServer from the last state and expects a run to be in progress.
                if (autoReq.LastGameStateReceived.RunServer.ServerType == ServerType.Archives) {
                    // In Archives, when some cards are known and none of them is an agenda or has
                    // a non-agenda access trigger active there, the first known id is accessed
                    // without asking the player.
                    if (nextAccessRequest.KnownCardIds.Any() && !nextAccessRequest.KnownCardIds.Select(id => autoReq.LastGameStateReceived.GetCardInstanceById(id)).Any(cci => cci.Info.Type == CardType.Agenda || cci.HasNonAgendaAccessTriggersActiveInArchives)) {
                        return new ChooseNextAccessResponse { ChoiceType = NextAccessChoiceType.KnownCard, KnownCardId = nextAccessRequest.KnownCardIds[0] };
                    }
                }
            }

            var cardsRequest = request as ChooseCardsRequest;
            if (cardsRequest != null) {
                // An optional install-trash choice with no constraints is answered with an empty
                // list when the setting says not to prompt. A null constraint list counts the same
                // as an empty one.
                if (!autoReq.Settings.PromptForInstallTrashWhenNotRequired && cardsRequest.Reason == ChooseCardsRequestReason.InstallTrash && cardsRequest.MinToChoose == 0) {
                    if (cardsRequest.Constraints == null || cardsRequest.Constraints.Count == 0) {
                        return new ChooseCardsResponse { ChosenCards = new List<int>() }; // zero cards
                    }
                }
            }

            var creditSourcesRequest = request as SelectCreditSourcesRequest;
            if (creditSourcesRequest != null) {
                if (autoReq.Settings.AutoselectCreditSpending) {
                    var sortedLegalSources = creditSourcesRequest.LegalSources.ToList();
                    // Sources are ordered by ascending Cost. Two card sources are then ordered so
                    // that a card in the event/operation play zone comes first; all other ties
                    // compare as equal. List.Sort is not stable, so tied sources may be reordered.
                    sortedLegalSources.Sort((a, b) => {
                        var ret = Cost(a.Type).CompareTo(Cost(b.Type));

                        if (ret != 0) {
                            return ret;
                        }

                        if (a.Type == CreditSourceType.Card && b.Type == CreditSourceType.Card) {
                            var ca = autoReq.LastGameStateReceived.GetCardInstanceById(a.CardId);
                            var cb = autoReq.LastGameStateReceived.GetCardInstanceById(b.CardId);

                            // Both lookups expect the card ids of credit sources to be found in
                            // the last state.
                            var aIsPending = ca.Zone == CardInstanceZoneType.EventOpPlayZone;
                            var bIsPending = cb.Zone == CardInstanceZoneType.EventOpPlayZone;

                            if (aIsPending && !bIsPending) { // A is pending so use it
                                return -1;
                            }

                            if (!aIsPending && bIsPending) { // B is pending so use it
                                return 1;
                            }

                            return 0;
                        }

                        return 0;
                    });

                    var ret = new SelectCreditSourcesResponse {
                        ChosenSources = new List<CreditSource>()
                    };

                    // Payment is greedy: each source in sorted order is used up to its amount
                    // until the total is covered. For example, paying 5 from [Card 2, Pool 10]
                    // gives Card 2 and Pool 3. An amount of zero or less gives an empty selection.
                    // The indexing expects the legal sources to cover the whole amount.
                    var runningTotal = creditSourcesRequest.AmountToPay;
                    var iter = 0;

                    while (runningTotal > 0) {
                        var val = sortedLegalSources[iter];
                        // The amount is capped at what is still owed, so only the last source used
                        // may be partly spent.
                        var use = System.Math.Min(val.Amount, runningTotal);
                        ret.ChosenSources.Add(new CreditSource {
                            Type = val.Type,
                            CardId = val.CardId,
                            Amount = use
                        });

                        runningTotal -= use;
                        iter++;
                    }

                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Lower ranks are spent first: card credits, then temporary credits, then bad publicity,
        /// then the credit pool, and any other type last.
        /// </summary>
        internal static int Cost(CreditSourceType type) {
            switch (type) {
                case CreditSourceType.Card:
                    return 0;
                case CreditSourceType.Temp:
                    return 1;
                case CreditSourceType.BadPublicity:
                    return 2;
                case CreditSourceType.Pool:
                    return 3;
                default:
                    return 4;
            }
        }
    }
}
