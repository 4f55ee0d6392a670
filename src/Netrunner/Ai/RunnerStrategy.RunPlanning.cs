/*
 * Simulates one prospective runner action on a copy of the game session and scores runnable
 * servers for run planning. PredictAndCalculateRun submits the action to the copy and then answers
 * whatever follows: tutor searches, install-trash choices, priority passes, credit and card
 * prompts and server selection. Once a run on the target server is active, it hands the copy to
 * CalculateRun to get a RunPath. CalculateServerPotentials rebuilds mCardStrategyHints.ServerList
 * from per-server estimates plus extra potential from the hints. It briefly overwrites
 * mCardStrategyHints.RunPlanning while doing so. RunCalculatorFlags carries the options forwarded
 * to the run calculation.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using Newtonsoft.Json.Utilities;
using System.Collections.Generic;
using System.Linq;
namespace Netrunner.Ai
{
    public partial class RunnerStrategy
        : IStrategy
    {
        /// <summary>
        /// Returns the RunPath created at the start, unchanged, when a search finds no good install
        /// or when no run becomes active and the runner has no clicks left. Throws
        /// NotImplementedException when no run becomes active while clicks remain.
        /// requiredFinalActionType is passed through to CalculateRun.
        /// </summary>
        RunPath PredictAndCalculateRun(Server server, AvailableActionModel initialAction, RunCalculatorFlags runCalculatorFlags, PlayerActionType requiredFinalActionType = PlayerActionType.None)
        {
            var result = new RunPath(mGameState);

            // Every SubmitResponse below targets this copy rather than the session behind
            // mGameState, so the prediction is made by stepping a separate session.
            var gameSessionCopy = mGameState.HACK_GetGameSession().CreateCopy();

            //running
            var responses = new List<string>();
            // responses records a readable description of each submitted step; it is used only in
            // log lines and in the diagnostic exception.
            responses.Add(initialAction.GetAvailableActionString(gameSessionCopy.GameState));
            gameSessionCopy.SubmitResponse(new AvailableActionsResponse
            {
                ChosenAction = initialAction
            }, true);

            // special case to resolve searches
            if (initialAction.Type == PlayerActionType.PlayEventOrOp &&
                mCardStrategyHints.IsCardUsefulFor(gameSessionCopy.GameState, gameSessionCopy.GameState.GetInstanceFromId(initialAction.Card1Id), For.IcebreakerTutor))
            {
                // Runs only for an event the hints mark as an icebreaker tutor. It keeps answering
                // while the request is a card choice, or an action menu that offers installs but
                // no Run. Any other request ends the loop and hands control to the stages below.
                while (true)
                {
                    if (gameSessionCopy.GetCurrentRequest() is ChooseCardsRequest
                        || (gameSessionCopy.GetCurrentRequest() is AvailableActionsRequest newaar
                        && newaar.Actions.Any(a => a.Type == PlayerActionType.InstallRunner)
                        && !newaar.Actions.Any(a => a.Type == PlayerActionType.Run)))
                    {
                        // The last entry of the timing state stack is the context the hints use to
                        // judge the current choice.
                        var timingEffects = gameSessionCopy.TimingEngine.DEBUG_GetStateStack();
                        var timingTop = timingEffects[timingEffects.Count - 1];
                        if (gameSessionCopy.GetCurrentRequest() is ChooseCardsRequest ccr)
                        {
                            // When the hints return no choice, the loop stops and leaves the card
                            // request pending for the general loop further down.
                            var response = mCardStrategyHints.GetBestChooseCardsResponseOrNull(gameSessionCopy.GameState, timingTop, ccr);
                            if (response != null)
                            {
                                responses.Add($"Pick cards for {ccr.Reason}: {string.Join(", ", gameSessionCopy.GameState.GetInstanceListFromIds(response.ChosenCards))}");
                                gameSessionCopy.SubmitResponse(response, true);
                                continue;
                            }
                            else
                            {
                                responses.Add($"Fail to pick any cards for {ccr.Reason}");
                                break;
                            }
                        }
                        else
                        {
                            // The pattern variable from the condition above is not definitely
                            // assigned inside this branch, because it sits on the right of an ||,
                            // so the request is cast again.
                            newaar = gameSessionCopy.GetCurrentRequest() as AvailableActionsRequest;
                            AvailableActionModel bestAam = null;
                            AbilityInvocationData abilityInvocationData = null;

                            // Install candidates are only weighed when the top of the stack is an
                            // ExecutionContext; in every other case bestAam stays null and the
                            // method returns early.
                            if (timingTop is ExecutionContext ec)
                            {
                                abilityInvocationData = ec.AbilityActivation?.Data;

                                // Installs that fail the basic wasteful-install check are dropped
                                // before the hints rank the remaining tuples for resolving the
                                // ability.
                                var candidateAams = newaar.Actions.Where(aam => aam.Type == PlayerActionType.InstallRunner
                                    && mCardStrategyHints.IsBasicWastefulInstallCheckPassed(gameSessionCopy.GameState, gameSessionCopy.GameState.GetInstanceFromId(aam.Card1Id), newaar.Actions, aam))
                                    .ToList();
                                var tuples = CardStrategyHints.GenerateAvailableActionTuplesForState(gameSessionCopy.GameState, candidateAams);
                                var aahd = new AvailableActionsForAbilityHintData(gameSessionCopy.GameState, tuples, abilityInvocationData);
                                bestAam = mCardStrategyHints.GetBestAvailableActionModelOrNull(aahd, For.ResolvingAbilityAction);
                            }

                            if (bestAam != null)
                            {
                                responses.Add(bestAam.GetAvailableActionString(gameSessionCopy.GameState));
                                gameSessionCopy.SubmitResponse(new AvailableActionsResponse
                                {
                                    ChosenAction = bestAam
                                }, true);
                            }
                            else
                            {
                                Log("No good install options, skipping search");

                                // Returning here gives the caller the RunPath built at the start,
                                // with no run calculated.
                                return result;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // special case to pick trashing
            if (gameSessionCopy.GetCurrentRequest() is ChooseCardsRequest ccr2
                && ccr2.Reason == ChooseCardsRequestReason.InstallTrash)
            {
                // Handles the prompt that asks which installed cards to trash to make room for an
                // install.
                var cardsToTrash = mCardStrategyHints.GetBestTrashChoices(gameSessionCopy.GameState, ccr2);
                responses.Add($"Pick cards to trash on install: {string.Join(", ", cardsToTrash)}");
                gameSessionCopy.SubmitResponse(new ChooseCardsResponse
                {
                    ChosenCards = cardsToTrash.Select(c => c.InstanceID).ToList()
                }, true);
            }

            // special case where we pass priority, if we are installing something
            if (initialAction.Type == PlayerActionType.InstallRunner)
            {
                // After an install, priority is passed repeatedly. The loop stops at the first
                // request that is not an action menu, or at a menu with no PassPriority option.
                while (true)
                {
                    var aar = gameSessionCopy.GetCurrentRequest() as AvailableActionsRequest;
                    if (aar == null)
                    {
                        break;
                    }
                    {
                        if (!aar.Actions.Any(action => action.Type == PlayerActionType.PassPriority))
                        {
                            break;
                        }
                        var action = aar.Actions.FirstOrDefault(action => action.Type == PlayerActionType.PassPriority);
                        responses.Add(action.GetAvailableActionString(gameSessionCopy.GameState));
                        gameSessionCopy.SubmitResponse(new AvailableActionsResponse
                        {
                            ChosenAction = action
                        }, true);
                    }
                }

                // Turn the possible card immediately
                if (gameSessionCopy.GetCurrentRequest() is AvailableActionsRequest availReq)
                {
                    // An Activate is chosen only when it belongs to the same card id as the
                    // install action, and only once.
                    if (availReq.Actions.Any(action => action.Type == PlayerActionType.Activate && action.Card1Id == initialAction.Card1Id))
                    {
                        var action = availReq.Actions.FirstOrDefault(action => action.Type == PlayerActionType.Activate && action.Card1Id == initialAction.Card1Id);
                        responses.Add(action.GetAvailableActionString(gameSessionCopy.GameState));
                        gameSessionCopy.SubmitResponse(new AvailableActionsResponse
                        {
                            ChosenAction = action
                        }, true);
                    }
                }
            }

            // Keeps answering while the request is a credit-source or card choice, or an action
            // menu with no run active that offers a pass or only SelectTrigger entries. Example: a
            // menu with PassPriority and Run passes; a menu with two SelectTrigger entries picks
            // the first; a menu with Run and InstallRunner but no pass ends the loop.
            while (true)
            {
                //submit passes or the first action
                if (gameSessionCopy.GetCurrentRequest() is SelectCreditSourcesRequest
                    || gameSessionCopy.GetCurrentRequest() is ChooseCardsRequest
                    || (gameSessionCopy.GetCurrentRequest() is AvailableActionsRequest aarr
                        && (aarr.Actions.Any(action => action.Type == PlayerActionType.PassPriority)
                           || !aarr.Actions.Any(action => action.Type != PlayerActionType.SelectTrigger))
                        && gameSessionCopy.TimingEngine.GetRunState() == RunState.None))
                {
                    if (gameSessionCopy.GetCurrentRequest() is AvailableActionsRequest aar)
                    {
                        // Passing is preferred. Otherwise the loop condition means every action is
                        // SelectTrigger; an empty action list also meets that condition, and First
                        // would then throw.
                        var action = aar.Actions.FirstOrDefault(action => action.Type == PlayerActionType.PassPriority);
                        if (action == null)
                        {
                            action = aar.Actions.First(action => action.Type == PlayerActionType.SelectTrigger);
                        }
                        responses.Add(action.GetAvailableActionString(gameSessionCopy.GameState));
                        gameSessionCopy.SubmitResponse(new AvailableActionsResponse
                        {
                            ChosenAction = action
                        }, true);
                    }
                    else if (gameSessionCopy.GetCurrentRequest() is SelectCreditSourcesRequest scsr)
                    {
                        // Credit sources are picked by the hints, and the response is submitted to
                        // the copy as is.
                        var response = mCardStrategyHints.GetBestSelectCreditSourcesResponse(mGameState, scsr);
                        responses.Add(response.ToString());
                        gameSessionCopy.SubmitResponse(response, true);
                    }
                    else if (gameSessionCopy.GetCurrentRequest() is ChooseCardsRequest ccr)
                    {
                        var timingEffects = gameSessionCopy.TimingEngine.DEBUG_GetStateStack();
                        ChooseCardsResponse response = null;
                        // With an empty timing stack there is no context to consult, so response
                        // stays null and the fallbacks below apply.
                        if (timingEffects.Count > 0)
                        {
                            var timingTop = timingEffects[timingEffects.Count - 1];
                            response = mCardStrategyHints.GetBestChooseCardsResponseOrNull(gameSessionCopy.GameState, timingTop, ccr);
                        }
                        if (response != null)
                        {
                            responses.Add(response.ToString());
                            gameSessionCopy.SubmitResponse(response, true);
                        }
                        else
                        {
                            // First tries choosing nothing, if the request accepts an empty list.
                            // Otherwise it takes the first MinToChoose options in listed order.
                            // Example: OptionIds 7, 3, 9 with MinToChoose 2 submits 7 and 3.
                            if (gameSessionCopy.GetCurrentRequest().IsSatisfiedBy(new ChooseCardsResponse
                            {
                                ChosenCards = new List<int>()
                            }, gameSessionCopy))
                            {
                                responses.Add("Pick no cards");
                                gameSessionCopy.SubmitResponse(new ChooseCardsResponse
                                {
                                    ChosenCards = new List<int>()
                                }, true);
                            }
                            else
                            {

                                var chosenCards = new ChooseCardsResponse
                                {
                                    ChosenCards = ccr.OptionIds.Take(ccr.MinToChoose).ToList()
                                };
                                responses.Add(chosenCards.ToString());
                                gameSessionCopy.SubmitResponse(chosenCards, true);
                            }
                        }
                    }
                    else
                    {
                        // The loop condition admits only the three request types handled above, so
                        // this branch is reached only if that condition and these checks stop
                        // matching.
                        throw new System.NotImplementedException("Shouldn't have got here!");
                    }
                }
                else
                {
                    break;
                }
            }

            // If the menu offers a Run on the target server, it is chosen. If not, nothing is
            // submitted here, and the click check further down decides what happens.
            if (gameSessionCopy.GetCurrentRequest() is AvailableActionsRequest aar2)
            {
                var action = aar2.Actions.FirstOrDefault(action => action.Type == PlayerActionType.Run && action.ServerId == server.InstanceID);
                if (action != null)
                {
                    responses.Add(action.GetAvailableActionString(gameSessionCopy.GameState));
                    gameSessionCopy.SubmitResponse(new AvailableActionsResponse
                    {
                        ChosenAction = action
                    }, true);
                }
            }

            // The chosen server is identified to the copy by its InstanceID.
            if (gameSessionCopy.GetCurrentRequest() is SelectServerRequest)
            {
                responses.Add(server.ToString());
                gameSessionCopy.SubmitResponse(new SelectServerResponse
                {
                    Choice = server.InstanceID
                }, true);

                //NRDB proceeds to pass priority until run is active
                while (true)
                {
                    // Stops at the first request that is not an action menu, at a menu without a
                    // pass, or as soon as the timing engine reports an active run.
                    if (!(gameSessionCopy.GetCurrentRequest() is AvailableActionsRequest aar2passchecker))
                    {
                        break;
                    }
                    else
                    {
                        if (!aar2passchecker.Actions.Any(a => a.Type == PlayerActionType.PassPriority) || gameSessionCopy.TimingEngine.GetRunState() != RunState.None)
                        {
                            break;
                        }
                        var action = aar2passchecker.Actions.First(a => a.Type == PlayerActionType.PassPriority);
                        responses.Add(action.GetAvailableActionString(gameSessionCopy.GameState));
                        gameSessionCopy.SubmitResponse(new AvailableActionsResponse
                        {
                            ChosenAction = action
                        }, true);
                    }
                }

                //if we end up on the approach window for some reason, just end it
                if (gameSessionCopy.GetCurrentRequest() is AvailableActionsRequest aar3)
                {
                    // Chooses the Run action for the target server again if the menu still offers
                    // one.
                    var action = aar3.Actions.FirstOrDefault(action => action.Type == PlayerActionType.Run && action.ServerId == server.InstanceID);
                    if (action != null)
                    {
                        responses.Add(action.GetAvailableActionString(gameSessionCopy.GameState));
                        gameSessionCopy.SubmitResponse(new AvailableActionsResponse
                        {
                            ChosenAction = action
                        }, true);
                    }
                }
            }

            // Reaching here with no active run and clicks left means the action sequence was not
            // handled. The exception lists the available actions and the server's ice and root
            // titles, the rig, any card-choice reason and the response log, for diagnosis.
            if (gameSessionCopy.TimingEngine.GetRunState() == RunState.None && gameSessionCopy.GameState.GetRemainingClicks(PlayerSide.Runner) > 0)
            {
                var details = "";
                if (gameSessionCopy.GetCurrentRequest() is AvailableActionsRequest aar4)
                {
                    details += " " + string.Join("; ", aar4.Actions.Select(a => a.GetAvailableActionString(gameSessionCopy.GameState)));
                    details += "; Ice: " + string.Join(", ", server.Ice.Select(c => c.Info.Title));
                    details += "; Root: " + string.Join(", ", server.Root.Select(c => c.Info.Title));
                    details += "; Rig: " + string.Join(", ", gameSessionCopy.GameState.Rig.Select(c => c.Info.Title));
                }
                if (gameSessionCopy.GetCurrentRequest() is ChooseCardsRequest cardsRequest)
                {
                    details += $" ( for {cardsRequest.Reason.ToString()} ) ";
                }
                throw new System.NotImplementedException("Unsupported run-predict action: " + initialAction.GetAvailableActionString(gameSessionCopy.GameState) +
                    "; Request is " + gameSessionCopy.GetCurrentRequest().ToString() + details +
                    " | Response log: " + string.Join(", ", responses));
            }

            // Only an active run is evaluated; CalculateRun receives the stepped copy, the
            // databases, the flags and the log callback.
            if (gameSessionCopy.TimingEngine.GetRunState() != RunState.None)
            {
                Log("Checking run predicted after: " + string.Join(", ", responses));
                result = CalculateRun(gameSessionCopy, mCardDatabase, mCardStrategyHints, mRunnerAiKnowledgeStream, ProgressFunc, runCalculatorFlags, requiredFinalActionType, Log);
            }

            return result;
        }

        /// <summary>
        /// Clears and refills mCardStrategyHints.ServerList; only servers with a legal Run option
        /// get an entry. SingleOrDefault needs at most one Run option per server, and two would
        /// throw.
        /// </summary>
        void CalculateServerPotentials(List<AvailableActionModel> legalOptions)
        {
            mCardStrategyHints.ServerList.Clear();
            foreach (var serverToCheck in mGameState.Servers)
            {
                var serverPotential = 0d;

                var requiredFinalActionType = PlayerActionType.None;
                var initialAction = legalOptions.SingleOrDefault(action => action.Type == PlayerActionType.Run && action.ServerId == serverToCheck.InstanceID);
                if (initialAction != null)
                {

                    switch (serverToCheck)
                    {
                        case CentralServer cs:
                            {
                                // A central server with no cards keeps a potential of 0 before the
                                // jitter and extra potential are added.
                                if (cs.GetCardsInServer().Count > 0)
                                {
                                    if (cs == mGameState.RnD)
                                    {
                                        // For a known top card of R&D, an agenda scores its agenda
                                        // points plus 1 (a 2-point agenda gives 3.0) and anything
                                        // else scores 0. An unknown top card uses the default
                                        // parameter, or the HQ-empty parameter when the Corp's
                                        // hand is empty.
                                        var onTopCard = mGameState.RnDTop(1)[0];
                                        if (mCardStrategyHints.IsCardKnownToRunner(onTopCard))
                                        {
                                            if (onTopCard.Info.Type == CardType.Agenda)
                                            {
                                                serverPotential = onTopCard.GetFinalAgendaPoints() + 1.0;
                                            }
                                            else
                                            {
                                                serverPotential = 0;
                                            }
                                        }
                                        else
                                        {
                                            serverPotential = mCardStrategyHints.RunnerStrategyParameters.NonAgendaServerPotentialDefault;
                                            if (mGameState.HQ.Hand.Count == 0)
                                            {
                                                serverPotential = mCardStrategyHints.RunnerStrategyParameters.NonAgendaServerPotentialHQEmpty;
                                            }
                                        }
                                    }
                                    else if (cs == mGameState.Archives)
                                    {
                                        // Only Archives cards the runner cannot see are counted.
                                        // Example: 3 facedown cards with a per-card parameter of
                                        // 0.5 give 1.5.
                                        var archivesFacedownCount = 0;
                                        foreach (var cardInArchives in mGameState.Archives.Discard)
                                        {
                                            if (!cardInArchives.CanBeSeenByPlayer(PlayerSide.Runner))
                                            {
                                                archivesFacedownCount++;
                                            }
                                        }
                                        serverPotential = mCardStrategyHints.RunnerStrategyParameters.ArchivesPotentialPerFacedownCard * archivesFacedownCount;
                                    }
                                    else
                                    {
                                        // For the remaining central server, only the first card in
                                        // HQ is weighed. Its agenda probability is scaled by a
                                        // parameter, and the potential stays 0 when Agenda is
                                        // absent from the probabilities.
                                        var hqFirstCardHints = mRunnerAiKnowledgeStream.GetCardTypeProbabilities(mGameState.HQ.Hand[0]);
                                        if (hqFirstCardHints.ContainsKey(CardType.Agenda))
                                        {
                                            serverPotential = mCardStrategyHints.RunnerStrategyParameters.HQPotentialPerAgendaProbability * hqFirstCardHints[CardType.Agenda];
                                        }
                                    }
                                }
                            }
                            break;
                        case RemoteServer rs:
                            {
                                // For a remote, every root card can map to several possible
                                // identities. The distinct non-upgrade identities are pooled,
                                // scored one by one and averaged.
                                var candidateList = new List<double>();
                                var knownCards = new List<CardInstance>();
                                foreach (var cardInServer in rs.Root)
                                {
                                    // exclude upgrade cards!!!
                                    foreach (var serverCard in mRunnerAiKnowledgeStream.GetPossibleCards(cardInServer, mGameState).Keys)
                                    {
                                        if (serverCard.Info.Type != CardType.Upgrade && !knownCards.Contains(serverCard))
                                        {
                                            knownCards.Add(serverCard);
                                        }
                                    }
                                }
                                if (knownCards.Count > 0)
                                {
                                    foreach (var serverCard in knownCards)
                                    {
                                        var itemPotential = 0.0;
                                        if (serverCard.Info.Type == CardType.Agenda)
                                        {
                                            // A possible agenda scores its agenda points plus a
                                            // fixed bonus for agendas known to be in the remote.
                                            itemPotential = serverCard.GetFinalAgendaPoints() + mCardStrategyHints.RunnerStrategyParameters.RemoteExtraPotentialForKnownAgenda;
                                        }
                                        else if (serverCard.Info.Type == CardType.Asset)
                                        {
                                            // When no agenda is among the pooled identities, any
                                            // asset sets the run's required final action to a
                                            // basic access trash. The value holds for the whole
                                            // server once set.
                                            if (!knownCards.Any(c => c.Info.Type == CardType.Agenda))
                                            {
                                                requiredFinalActionType = PlayerActionType.BasicAccessTrash;
                                            }

                                            if (serverCard.GetFinalSubtypes().Contains(Subtype.Hostile))
                                            {
                                                // A hostile asset scores the larger of a default and
                                                // a per-advancement rate times its tokens. Example:
                                                // 3 tokens at 0.5 each give 1.5, unless the default
                                                // is higher.
                                                itemPotential = System.Math.Max(mCardStrategyHints.RunnerStrategyParameters.RootHostileCardPotentialDefault, mCardStrategyHints.RunnerStrategyParameters.RootHostileCardPotentialPerAdvancement * serverCard.AdvancementTokens);
                                            }
                                            else
                                            {
                                                var predictedCredits = 0;
                                                // A rezzed asset uses the credits currently on it.
                                                // An unrezzed one is estimated from the larger of
                                                // its economy value and its initial hosted credits.
                                                if (serverCard.IsRezzed)
                                                {
                                                    predictedCredits = serverCard.Credits;
                                                }
                                                else
                                                {
                                                    predictedCredits = System.Math.Max(mCardStrategyHints.GetCreditEconomyValue(mGameState, serverCard), mCardStrategyHints.GetInitialHostedCreditsValue(mGameState, serverCard));
                                                }
                                                itemPotential = mCardStrategyHints.RunnerStrategyParameters.RootCardPotentialPerCreditCost * predictedCredits;
                                            }
                                        }
                                        // Identities that are neither agenda nor asset add 0 and
                                        // pull the average down. Example: an agenda scoring 3 and
                                        // an operation scoring 0 average to 1.5.
                                        candidateList.Add(itemPotential);
                                    }

                                    // The Count check above keeps Average from running on an empty
                                    // list, which would throw; a remote with no candidates keeps
                                    // potential 0.
                                    serverPotential += candidateList.Average();
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    // break ties by server id to engender consistent run patterns
                    var rand = new System.Random(serverToCheck.InstanceID + mGameState.TurnNumber);
                    // NextDouble lies in [0, 1), so less than 0.01 is added. The same seed repeats
                    // the same jitter for a server within a turn.
                    serverPotential += rand.NextDouble() * 0.01;

                    // RunPlanning is set to this server so the hints evaluate the candidate run,
                    // then it is restored right after the call so the caller's plan is unchanged.
                    // The restore must follow GetExtraPotentialForRunOnServer.
                    var oldPotential = mCardStrategyHints.RunPlanning.Potential;
                    var oldServer = mCardStrategyHints.RunPlanning.Server;
                    var oldRunToTax = mCardStrategyHints.RunPlanning.IsRunToTax;
                    mCardStrategyHints.RunPlanning.Potential = serverPotential;
                    mCardStrategyHints.RunPlanning.Server = serverToCheck;
                    mCardStrategyHints.RunPlanning.IsRunToTax = false;
                    var (extraPotential, extraAccesses) = mCardStrategyHints.GetExtraPotentialForRunOnServer(mGameState, legalOptions, serverToCheck, initialAction);
                    mCardStrategyHints.RunPlanning.Potential = oldPotential;
                    mCardStrategyHints.RunPlanning.Server = oldServer;
                    mCardStrategyHints.RunPlanning.IsRunToTax = oldRunToTax;

                    // Each scored server gets a fresh cache entry holding the combined potential,
                    // the required final action and the extra accesses reported by the hints.
                    mCardStrategyHints.ServerList[serverToCheck.InstanceID] = new StrategyServerCache();
                    mCardStrategyHints.ServerList[serverToCheck.InstanceID].Best = extraPotential + serverPotential;
                    mCardStrategyHints.ServerList[serverToCheck.InstanceID].RequiredFinalActionType = requiredFinalActionType;
                    mCardStrategyHints.ServerList[serverToCheck.InstanceID].ExtraAccesses = extraAccesses;
                }
            }

            // Logs one entry per cached server. A Card1Id of -1 on the best action leaves out the
            // " with" card title, and potentials are printed to two decimals.
            Log(string.Join(", ", mCardStrategyHints.ServerList.Select(
                s => mGameState.GetServerByID(s.Key).ToString() +
                ((s.Value.Best.Action.Card1Id != -1) ? " with " + mGameState.GetInstanceFromId(s.Value.Best.Action.Card1Id)?.Info.Title : "") + ": " +
                s.Value.Potential.ToString("F2")).ToList()) ?? "");
        }
        /// <summary>
        /// Options forwarded to CalculateRun. The constructor's defaults enable only damage, but a
        /// parameterless new or default(RunCalculatorFlags) leaves every flag false.
        /// </summary>
        public struct RunCalculatorFlags
        {
            public bool AllowJackOut { get; set; }
            public bool AllowDamage { get; set; }
            public bool AllowPreventSteal { get; set; }
            public bool AllowPreventTrash { get; set; }

            public RunCalculatorFlags(bool allowJackOut = false, bool allowDamage = true, bool allowPreventSteal = false, bool allowPreventTrash = false)
            {
                AllowJackOut = allowJackOut;
                AllowDamage = allowDamage;
                AllowPreventSteal = allowPreventSteal;
                AllowPreventTrash = allowPreventTrash;
            }

            /// <summary>
            /// Lists the names of the enabled flags in declaration order, joined by ", ". Example:
            /// flags from the default constructor print "AllowDamage"; no enabled flags give an
            /// empty string.
            /// </summary>
            public override readonly string ToString()
            {
                var x = new List<string>();
                if (AllowJackOut)
                {
                    x.Add(nameof(AllowJackOut));
                }
                if (AllowDamage)
                {
                    x.Add(nameof(AllowDamage));
                }
                if (AllowPreventSteal)
                {
                    x.Add(nameof(AllowPreventSteal));
                }
                if (AllowPreventTrash)
                {
                    x.Add(nameof(AllowPreventTrash));
                }
                return string.Join(", ", x);
            }
        }
    }
}
