/*
 * Holds search-based decision helpers for the AI. The first group builds a breadth-first search
 * over simulated game sessions. IsValidActionForRunBFS supplies the filter that limits which
 * follow-up actions the search expands during a run. GetBestCorpResponseUntilEndOfRunOrNull and
 * GetBestGeneralDecisionUntilPassPriority set up the search and its scoring, then return the first
 * response of the best path found. The other group makes fixed-rule choices without searching: one
 * decides which credit sources pay a cost, and one decides the order in which the runner accesses
 * cards.
 */
using Newtonsoft.Json;
using Netrunner.Ai;
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Builds the non-root action filter used by the run search. It takes the set of ICE
        /// instance IDs that may not be rezzed, and the returned delegate captures that set. The
        /// delegate returns false to prune a candidate action. It is called with the simulated
        /// state, the candidate action and every action available at that point.
        /// </summary>
        public Func<CGameState, AvailableActionModel, List<AvailableActionModel>, bool> IsValidActionForRunBFS(HashSet<int> corpIsNotAllowedToRezTheseIceIds)
        {
            return new Func<CGameState, AvailableActionModel, List<AvailableActionModel>, bool>(delegate (CGameState gameState, AvailableActionModel action, List<AvailableActionModel> actions)
            {
                // Automatic pump and break actions are never expanded. The search has to try the
                // individual break and pump abilities instead.
                if (action.Type == PlayerActionType.AutoPump || action.Type == PlayerActionType.AutoBreak || action.Type == PlayerActionType.AutoPumpAndBreak)
                {
                    return false;
                }
                // Returning an accessed card is pruned whenever some trash option is on offer and
                // GetWhetherToTrashAccessedCard approves it. This way the search does not also
                // explore leaving a card the hints want trashed.
                if (action.Type == PlayerActionType.ReturnAccessedCard && actions.Any((AvailableActionModel a) => (a.Type == PlayerActionType.BasicAccessTrash || (a.Type == PlayerActionType.Activate && IsCardUsefulFor(gameState, gameState.GetInstanceFromId(a.Card1Id), For.ActivateToTrashOnAccess))) && GetWhetherToTrashAccessedCard(gameState, a, actions)))
                {
                    return false;
                }
                // A trash choice is kept only when GetWhetherToTrashAccessedCard approves it, so
                // trash options are decided by that rule and not by the search.
                if (action.Type == PlayerActionType.BasicAccessTrash || (action.Type == PlayerActionType.Activate && IsCardUsefulFor(gameState, gameState.GetInstanceFromId(action.Card1Id), For.ActivateToTrashOnAccess)))
                {
                    return GetWhetherToTrashAccessedCard(gameState, action, actions);
                }
                // Passing during an ICE encounter is pruned if a strength-raising ability was used
                // since that encounter began. This keeps a breaker from pumping and then walking
                // away without breaking.
                if (action.Type == PlayerActionType.PassPriority && gameState.EncounteredIce != null)
                {
                    List<int> checkedCardIds = new List<int>();
                    List<HistoricalRecord> historyNewestFirst = gameState.TurnHistory.OfType<HistoricalRecord>();
                    // The list is reversed, so the walk starts at the latest record and stops at
                    // the newest IceEncounteredRecord.
                    historyNewestFirst.Reverse();
                    foreach (HistoricalRecord record in historyNewestFirst)
                    {
                        AbilityUsedRecord abilityUsedRecord = record as AbilityUsedRecord;
                        if (abilityUsedRecord != null)
                        {
                            // Only the latest ability record for each card is tested. Older uses
                            // by the same card are skipped through checkedCardIds.
                            if (!checkedCardIds.Contains(abilityUsedRecord.Card.InstanceID))
                            {
                                // A strength boost is detected only from the ability text, by a
                                // pattern such as "+2 strength".
                                bool raisesStrength = Regex.IsMatch(abilityUsedRecord.AbilityUsed.DescriptionString, @"\+\d+ strength");
                                checkedCardIds.Add(abilityUsedRecord.Card.InstanceID);
                                if (raisesStrength)
                                {
                                    return false;
                                }
                            }
                        }
                        else if (record is IceEncounteredRecord)
                        {
                            break;
                        }
                    }
                }
                // Only upgrades and ICE in the server being run can be rezzed inside the search.
                // Any other rez is pruned.
                if (action.Type == PlayerActionType.Rez)
                {
                    CardInstance card = gameState.GetInstanceFromId(action.Card1Id);
                    if ((card.Info.Type != CardType.Upgrade && card.Info.Type != CardType.ICE) || card.Server != gameState.CurrentServer)
                    {
                        return false;
                    }
                    // ICE whose instance ID was in HQ, Archives or the Heap when the search began
                    // may not be rezzed.
                    if (card.Info.Type == CardType.ICE && card.Server == gameState.CurrentServer && corpIsNotAllowedToRezTheseIceIds.Contains(card.InstanceID))
                    {
                        return false;
                    }
                }
                if (action.Type == PlayerActionType.Activate)
                {
                    CardInstance card = gameState.GetInstanceFromId(action.Card1Id);
                    if (IsCardUsefulFor(gameState, gameState.GetInstanceFromId(action.Card1Id), For.ActivateToTrashOnAccess))
                    {
                        return false;
                    }
                    CardInstance encounteredIce = gameState.EncounteredIce;
                    Ability ability = card.GetFinalPaidAbilities().FirstOrDefault((Ability aa) => aa.AbilityId == action.AbilityId);
                    // Outside an encounter there is nothing to break, so icebreaker abilities are
                    // pruned.
                    if (encounteredIce == null)
                    {
                        if (card.GetFinalSubtypes().Contains(Subtype.Icebreaker))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // During an encounter, only cards that IsCompatibleBreakerForIce accepts
                        // against the current ICE may activate.
                        if (!IsCompatibleBreakerForIce(gameState, card, encounteredIce, PlayerSide.Runner))
                        {
                            return false;
                        }
                        bool raisesStrength = false;
                        bool lowersStrength = false;
                        if (ability != null)
                        {
                            raisesStrength = Regex.IsMatch(ability.DescriptionString, @"\+\d+ strength");
                            lowersStrength = Regex.IsMatch(ability.DescriptionString, @"\-\d+ strength");
                        }
                        // This is true if the timing engine reports at least one subroutine of the
                        // current encounter as already broken.
                        bool anySubroutineBroken = gameState.HACK_GetTimingEngine().GetBrokenSubroutines().Any((bool isBroken) => isBroken);
                        if (raisesStrength || lowersStrength)
                        {
                            // Strength changes are pointless once breaking has started or once the
                            // breaker already matches the ICE. Example: a breaker at 3 facing ICE
                            // at 3 gets no further pumps.
                            if (anySubroutineBroken || card.GetFinalStrength() >= encounteredIce.GetFinalStrength())
                            {
                                return false;
                            }
                        }
                        // If nothing is broken yet, this card is pruned when a different card has
                        // already pumped since the encounter began. That keeps the search from
                        // mixing pumps across several breakers.
                        if (!anySubroutineBroken)
                        {
                            List<HistoricalRecord> historyNewestFirst = gameState.TurnHistory.OfType<HistoricalRecord>();
                            historyNewestFirst.Reverse();
                            foreach (HistoricalRecord item in historyNewestFirst)
                            {
                                AbilityUsedRecord abilityUsedRecord2 = item as AbilityUsedRecord;
                                // Records of the card's own abilities fall through to the
                                // encounter check and are otherwise ignored, so pumping the same
                                // breaker again stays allowed.
                                if (abilityUsedRecord2 != null && abilityUsedRecord2.Card.InstanceID != action.Card1Id)
                                {
                                    if (Regex.IsMatch(abilityUsedRecord2.AbilityUsed.DescriptionString, @"\+\d+ strength"))
                                    {
                                        return false;
                                    }
                                }
                                else if (item is IceEncounteredRecord)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // IsActionExcluded is called with an empty purpose set. For activations,
                    // triggers and runner installs, this applies the general exclusion rules with
                    // no purpose-specific exemptions.
                    if (IsActionExcluded(gameState, actions, action, new HashSet<For>()))
                    {
                        return false;
                    }
                }
                if (action.Type == PlayerActionType.SelectTrigger && IsActionExcluded(gameState, actions, action, new HashSet<For>()))
                {
                    return false;
                }
                if (action.Type == PlayerActionType.InstallRunner)
                {
                    if (IsActionExcluded(gameState, actions, action, new HashSet<For>()))
                    {
                        return false;
                    }
                }
                // Among trigger choices and passing, only the option ranked best for
                // For.SelectTrigger is expanded. If the ranking returns null, all of them stay
                // allowed.
                if (action.Type == PlayerActionType.SelectTrigger || action.Type == PlayerActionType.PassPriority)
                {
                    AvailableActionModel bestAvailableActionModelOrNull = GetBestAvailableActionModelOrNull(new AvailableActionsHintData(gameState, actions.Where((AvailableActionModel aam) => aam.Type == PlayerActionType.SelectTrigger || aam.Type == PlayerActionType.PassPriority).ToList()), For.SelectTrigger);
                    if (bestAvailableActionModelOrNull != null && action != bestAvailableActionModelOrNull)
                    {
                        return false;
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// Searches the rest of the current run from the corporation's side and returns the first
        /// response of the best-scoring path. It returns null when AreNewTreesAllowed is false. It
        /// throws if the search yields no path. allowedActionModels, when given, limits only the
        /// first action.
        /// </summary>
        public DecisionResponse GetBestCorpResponseUntilEndOfRunOrNull(CGameState startingState, List<AvailableActionModel> allowedActionModels = null)
        {
            if (!AreNewTreesAllowed)
            {
                return null;
            }
            // These baselines are captured before the search so the evaluator can score changes
            // caused during the run, rather than totals.
            int initialRunnerClicks = startingState.GetRemainingClicks(PlayerSide.Runner);
            int initialTags = startingState.Tags;
            int initialCardsAccessed = startingState.TurnHistory.OfType<CardAccessedRecord>().Count;
            int initialArchivesCount = startingState.Archives.Discard.Count;
            int initialHeapCount = startingState.Heap.Count;
            int initialCorpAgendaCounters = startingState.CorpScorePile.Sum((CardInstance c) => c.AgendaCounters);
            bool checkSuccess(GameSession session, DecisionResponse decision)
            {
                // A branch counts as succeeded once the run has ended or no decision is pending.
                return session.GameState.RunState == RunState.None || session.GetCurrentRequest() == null;
            }
            bool checkTerminal(GameSession session, DecisionResponse decision)
            {
                if (session.GameState.RunState == RunState.None)
                {
                    WaitState waitState = session.TimingEngine.GetWaitState();
                    // After the run, a branch is terminal only when the engine waits for a click
                    // or a discard, or when the match has ended. Every other post-run state keeps
                    // being expanded.
                    if (((waitState == null || waitState.Reason != WaitReason.Click) ? (session.TimingEngine.GetWaitState()?.Reason != WaitReason.Discard) : false) && session.GameState.MatchState != MatchState.Ended)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            // Every card in HQ, Archives or the Heap at the start is put on the no-rez list, which
            // the run filter applies to ICE.
            HashSet<int> corpIsNotAllowedToRezTheseIceIds = (from c in startingState.HQ.Hand.Concat(startingState.Archives.Discard).Concat(startingState.Heap)
                                                             select c.InstanceID).ToHashSet();
            BreadthFirstSearch breadthFirstSearch = new BreadthFirstSearch(PlayerSide.Corporation, mCardDatabase, this, 200, 50, checkSuccess, checkTerminal, delegate (GameSession session, DecisionResponse decision, bool succeeded)
            {
                // Score and credit terms use absolute differences between the two sides. The
                // remaining terms are changes from the baselines.
                double scoreDifference = session.GameState.CorpScore - session.GameState.RunnerScore;
                double creditDifference = session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) - session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
                int runnerClicksChange = session.GameState.GetRemainingClicks(PlayerSide.Runner) - initialRunnerClicks;
                int tagsChange = session.GameState.Tags - initialTags;
                int cardsAccessedChange = session.GameState.TurnHistory.OfType<CardAccessedRecord>().Count - initialCardsAccessed;
                int archivesChange = session.GameState.Archives.Discard.Count - initialArchivesCount;
                int heapChange = session.GameState.Heap.Count - initialHeapCount;
                int agendaCountersChange = session.GameState.CorpScorePile.Sum((CardInstance c) => c.AgendaCounters) - initialCorpAgendaCounters;
                double value = 0.0;
                value += 0.1 * scoreDifference;
                value += 0.01 * creditDifference;
                // Runner clicks spent raise the value. Example: the runner drops from 3 clicks to
                // 1, so the change is -2 and the value rises by 0.04.
                value -= 0.02 * runnerClicksChange;
                value += 0.024 * tagsChange;
                // Each extra card the runner accessed costs 0.05. Each card added to Archives
                // costs 0.04. Each card added to the Heap adds 0.03.
                value -= 0.05 * cardsAccessedChange;
                value -= 0.04 * archivesChange;
                value += 0.03 * heapChange;
                value += 0.05 * agendaCountersChange;
                // A finished match adds 10 for any corporation win and subtracts 10 for any runner
                // win. This outweighs every other term in normal ranges.
                if (session.GameState.MatchState == MatchState.Ended)
                {
                    if (session.GameState.MatchEndReason == MatchEndReason.CorpWinViaFlatline || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaAgendaPoints || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaCardEffect)
                    {
                        value += 10.0;
                    }
                    else if (session.GameState.MatchEndReason == MatchEndReason.RunnerWinViaAgendaPoints || session.GameState.MatchEndReason == MatchEndReason.RunnerWinViaCardEffect || session.GameState.MatchEndReason == MatchEndReason.RunnerWinViaDeck)
                    {
                        value -= 10.0;
                    }
                }
                return value;
            }, BreadthFirstSearch.LogMode.Concise)
            {
                ProgressFunc = ProgressFunc,
                ValidRootAction = delegate (CGameState gameState, AvailableActionModel action, List<AvailableActionModel> actions)
                {
                    // Restricts only the root. Deeper levels use the run filter built from the
                    // no-rez set.
                    return allowedActionModels == null || allowedActionModels.Contains(action);
                },
                ValidNonRootAction = IsValidActionForRunBFS(corpIsNotAllowedToRezTheseIceIds)
            };
            RunPath runPath = breadthFirstSearch.GetBestActions(startingState.HACK_GetGameSession(), 0, 0);
            if (runPath.BFSNodes.Count == 0)
            {
                // The first node of the best path holds the immediate response to give. An empty
                // path means no decision could be formed.
                throw new Exception("MCST found 0 responses");
            }
            return runPath.BFSNodes[0].Response;
        }

        /// <summary>
        /// Uses the run search to pick one option from a simple-choice request. It returns -1 when
        /// the search returns null or a response of another kind. It throws when more or fewer than
        /// one index was chosen.
        /// </summary>
        public int GetBestCorpSimpleIndexUntilEndOfRun(CGameState gameState)
        {
            if (GetBestCorpResponseUntilEndOfRunOrNull(gameState) is SelectSimpleOptionResponse selectSimpleOptionResponse)
            {
                if (selectSimpleOptionResponse.ChosenIndices.Count != 1)
                {
                    throw new NotImplementedException("Currently designed for just single index");
                }
                return selectSimpleOptionResponse.ChosenIndices[0];
            }
            return -1;
        }

        /// <summary>
        /// Runs a general search from either side's point of view and returns the first response of
        /// the best path. Every branch counts as succeeded and none is marked terminal, so the
        /// search's own limits bound it. The given progressFunc is passed to the search.
        /// </summary>
        public DecisionResponse GetBestGeneralDecisionUntilPassPriority(PlayerSide playerSide, CGameState gameState, Action<int, float> progressFunc)
        {
            bool checkSuccess(GameSession session, DecisionResponse decision)
            {
                return true;
            }
            bool checkTerminal(GameSession session, DecisionResponse decision)
            {
                return false;
            }
            // Initial differences are all from the corporation's side. The evaluator scores only
            // how much each difference moved. Example: credits go from corp 5 vs runner 3 to corp
            // 4 vs runner 6, a change of -5, which adds -0.05.
            double initialScoreDifference = gameState.CorpScore - gameState.RunnerScore;
            double initialCreditDifference = gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) - gameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
            double initialInstalledCardsDifference = gameState.GetInstalledCorpCards().Count - gameState.GetInstalledRunnerCards().Count;
            double initialHandDifference = gameState.HQ.Hand.Count - gameState.GripCountForRevealOrTrash;
            double initialDeckDifference = gameState.RnD.Deck.Count - gameState.Stack.Count;
            BreadthFirstSearch breadthFirstSearch = new BreadthFirstSearch(playerSide, mCardDatabase, this, 100, 10, checkSuccess, checkTerminal, delegate (GameSession session, DecisionResponse decision, bool succeeded)
            {
                double scoreDifference = session.GameState.CorpScore - session.GameState.RunnerScore;
                double creditDifference = session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) - session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
                double installedCardsDifference = session.GameState.GetInstalledCorpCards().Count - session.GameState.GetInstalledRunnerCards().Count;
                double handDifference = session.GameState.HQ.Hand.Count - session.GameState.GripCountForRevealOrTrash;
                double deckDifference = session.GameState.RnD.Deck.Count - session.GameState.Stack.Count;
                double value = 0.0;
                value += 0.1 * (scoreDifference - initialScoreDifference);
                value += 0.01 * (creditDifference - initialCreditDifference);
                value += 0.02 * (installedCardsDifference - initialInstalledCardsDifference);
                value += 0.03 * (handDifference - initialHandDifference);
                value += 0.01 * (deckDifference - initialDeckDifference);
                // Only corporation wins add the 10-point bonus here.
                if (session.GameState.MatchState == MatchState.Ended && (session.GameState.MatchEndReason == MatchEndReason.CorpWinViaFlatline || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaAgendaPoints || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaCardEffect))
                {
                    value += 10.0;
                }
                // The score is built from the corporation's side, so for the runner it is negated
                // so that higher always means better for the searching side.
                if (playerSide == PlayerSide.Runner)
                {
                    value *= -1.0;
                }
                return value;
            }, BreadthFirstSearch.LogMode.Concise)
            {
                ProgressFunc = progressFunc,
                ValidRootAction = (gameState, action, actions) => true,
                ValidNonRootAction = delegate (CGameState actionGameState, AvailableActionModel action, List<AvailableActionModel> actions)
                {
                    // Below the root, passing priority is never expanded. Each branch keeps acting
                    // until it stops.
                    if (action.Type == PlayerActionType.PassPriority)
                    {
                        return false;
                    }
                    // An action tied to a card is pruned if IsActionExcluded rejects it for every
                    // purpose in GetAllPurposes. An action whose Card1Id resolves to no card is
                    // always kept.
                    return (actionGameState.GetInstanceFromId(action.Card1Id) != null && IsActionExcluded(actionGameState, actions, action, GetAllPurposes())) ? false : true;
                }
            };
            RunPath runPath = breadthFirstSearch.GetBestActions(gameState.HACK_GetGameSession(), 0, 0);
            if (runPath.BFSNodes.Count == 0)
            {
                throw new Exception("MCST found 0 responses");
            }
            return runPath.BFSNodes[0].Response;
        }

        /// <summary>
        /// Chooses which credit sources pay creds.AmountToPay by sorting the legal sources and
        /// taking from them greedily. It returns the chosen split when it covers the amount
        /// exactly. Otherwise it returns null if allowNull is set, or throws if not.
        /// </summary>
        public SelectCreditSourcesResponse GetBestSelectCreditSourcesResponse(CGameState gameState, SelectCreditSourcesRequest creds, bool allowNull = false, Action<string> logFunc = null)
        {
            SelectCreditSourcesResponse selectCreditSourcesResponse = new SelectCreditSourcesResponse
            {
                ChosenSources = new List<CreditSource>()
            };
            int remaining = creds.AmountToPay;
            // A lower rank is spent first: card credits, then temporary credits, then bad
            // publicity credits, and the pool last.
            Dictionary<CreditSourceType, int> creditSourceTypeRank = new Dictionary<CreditSourceType, int>
            {
                {
                    CreditSourceType.Card,
                    0
                },
                {
                    CreditSourceType.Temp,
                    1
                },
                {
                    CreditSourceType.BadPublicity,
                    2
                },
                {
                    CreditSourceType.Pool,
                    3
                }
            };
            // This is the final tie-break between card sources, by the type of card that provides
            // the credits. Hardware, upgrades and ICE come first, and events and operations come
            // last.
            Dictionary<CardType, int> cardTypeRank = new Dictionary<CardType, int>
            {
                {
                    CardType.Hardware,
                    0
                },
                {
                    CardType.Upgrade,
                    0
                },
                {
                    CardType.ICE,
                    0
                },
                {
                    CardType.Program,
                    1
                },
                {
                    CardType.Asset,
                    1
                },
                {
                    CardType.Identity,
                    1
                },
                {
                    CardType.Resource,
                    2
                },
                {
                    CardType.Agenda,
                    2
                },
                {
                    CardType.Event,
                    3
                },
                {
                    CardType.Operation,
                    3
                }
            };
            bool anyRequiresStealth = GetActiveCardsRequiringStealthCredits(gameState).Any();
            Queue<CreditSource> queue = new Queue<CreditSource>(from s in creds.LegalSources.Select((CreditSource src) =>
                                                                {
                                                                    // The priority sorts ascending, so a higher sum
                                                                    // pushes a source later. Only card sources get
                                                                    // adjustments, summed from
                                                                    // GetModificationToCreditSourcePriority over every
                                                                    // active card.
                                                                    int priority = 0;
                                                                    if (src.Type == CreditSourceType.Card)
                                                                    {
                                                                        CardInstance sourceCard = gameState.GetInstanceFromId(src.CardId);
                                                                        if (sourceCard != null)
                                                                        {
                                                                            foreach (CardInstance activeCard in gameState.ActiveCardInstances)
                                                                            {
                                                                                priority += GetModificationToCreditSourcePriority(gameState, activeCard, sourceCard);
                                                                            }
                                                                            // While any active card needs stealth credits, each
                                                                            // stealth card source gets 100 added. This places it
                                                                            // behind sources whose adjustments stay below that.
                                                                            if (anyRequiresStealth && sourceCard.GetFinalSubtypes().Contains(Subtype.Stealth))
                                                                            {
                                                                                priority += 100;
                                                                            }
                                                                        }
                                                                    }
                                                                    return (src: src, priority: priority);
                                                                }).ToList()
                                                                where s.src.Amount > 0
                                                                orderby s.priority, creditSourceTypeRank[s.src.Type], s.src.Amount descending, (s.src.Type == CreditSourceType.Card) ? cardTypeRank[gameState.GetInstanceFromId(s.src.CardId).Info.Type] : 0
                                                                select s.src);
            if (logFunc != null)
            {
                logFunc($"Spending {remaining} from sources in this order: " + string.Join(", ", queue.Select(delegate (CreditSource src)
                {
                    string str = ((src.Type == CreditSourceType.Card) ? gameState.GetInstanceFromId(src.CardId).Info.Title : ((src.Type != CreditSourceType.BadPublicity) ? ((src.Type != CreditSourceType.Temp) ? "Pool" : "Temp") : "BadPublicity"));
                    return str + $" ({src.Amount})";
                })));
            }
            while (remaining > 0 && queue.Count > 0)
            {
                CreditSource nextSource = queue.Dequeue();
                // A card that already provided credits is not used a second time, even if it is
                // listed again.
                if (nextSource.Type == CreditSourceType.Card && selectCreditSourcesResponse.ChosenSources.Any((CreditSource chosen) => chosen.CardId == nextSource.CardId))
                {
                    continue;
                }
                // Each source gives at most what is still owed. Example: paying 5 with card A
                // holding 2 and a pool of 10 takes 2 from A, then 3 from the pool.
                int amount = Math.Min(remaining, nextSource.Amount);
                CreditSource item = new CreditSource
                {
                    Amount = amount,
                    CardId = nextSource.CardId,
                    Type = nextSource.Type
                };
                selectCreditSourcesResponse.ChosenSources.Add(item);
                remaining -= amount;
            }
            // An amount of zero gives an empty list of sources. Any amount left unpaid, including
            // a negative one, leads to the null or exception path.
            if (remaining == 0)
            {
                return selectCreditSourcesResponse;
            }
            if (allowNull)
            {
                return null;
            }
            throw new Exception("Was not able to choose sources for payment");
        }

        /// <summary>
        /// Builds every legal next-access choice and returns the one ranked highest for the runner.
        /// It throws if there are no choices. useHistory enables the final tie-break by install
        /// turn.
        /// </summary>
        public ChooseNextAccessResponse GetBestNextAccessResponse(CGameState gameState, ChooseNextAccessRequest nextAcc, bool useHistory = false, Action<string> logFunc = null)
        {
            List<ChooseNextAccessResponse> responses = new List<ChooseNextAccessResponse>();
            foreach (NextAccessChoiceType availableType in nextAcc.AvailableTypes)
            {
                if (availableType == NextAccessChoiceType.KnownCard)
                {
                    foreach (int knownCardId in nextAcc.KnownCardIds)
                    {
                        // Each known card becomes its own candidate. Other choice types get one
                        // candidate with KnownCardId -1.
                        responses.Add(new ChooseNextAccessResponse
                        {
                            ChoiceType = availableType,
                            KnownCardId = knownCardId
                        });
                    }
                }
                else
                {
                    responses.Add(new ChooseNextAccessResponse
                    {
                        ChoiceType = availableType,
                        KnownCardId = -1
                    });
                }
            }
            // The first key puts known agendas and assets first and other known cards last.
            // Unknown cards and non-card choices go in between. OrderBy is stable, so equal
            // candidates keep the order in which they were built.
            responses = responses.OrderBy(delegate (ChooseNextAccessResponse r)
            {
                CardInstance card = gameState.GetInstanceFromId(r.KnownCardId);
                if (card == null || !IsCardKnownToRunner(card))
                {
                    return 0;
                }
                if (card.Info.Type == CardType.Agenda || card.Info.Type == CardType.Asset)
                {
                    return -1;
                }
                return 1;
            }).ThenByDescending(delegate (ChooseNextAccessResponse r)
            {
                // Candidates with no card get a flat 0.5. Cards get the summed agenda and asset
                // probabilities from the runner knowledge stream, and higher values go first.
                float probability = 0f;
                CardInstance card = gameState.GetInstanceFromId(r.KnownCardId);
                if (card == null)
                {
                    probability = 0.5f;
                }
                else
                {
                    Dictionary<CardType, float> probabilities = mRunnerAiKnowledgeStream.GetCardTypeProbabilities(card);
                    if (probabilities.TryGetValue(CardType.Agenda, out float agendaProbability))
                    {
                        probability += agendaProbability;
                    }
                    if (probabilities.TryGetValue(CardType.Asset, out float assetProbability))
                    {
                        probability += assetProbability;
                    }
                }
                return probability;
            }).ThenByDescending(delegate (ChooseNextAccessResponse r)
            {
                CardInstance card = gameState.GetInstanceFromId(r.KnownCardId);
                // With history enabled, installed cards are ordered by the value from
                // GetTurnCorpCardWasInstalled, largest first. Other candidates score 0.
                if (card == null || !useHistory || !card.IsInstalled())
                {
                    return 0;
                }
                return GetTurnCorpCardWasInstalled(gameState, card);
            }).ToList();
            logFunc?.Invoke("Preferred access order: " + string.Join(", ", responses.Select(delegate (ChooseNextAccessResponse r)
            {
                if (r.ChoiceType != NextAccessChoiceType.KnownCard)
                {
                    return r.ChoiceType.ToString();
                }
                // A card choice the runner does not know is logged as "UnknownCard" instead of by
                // its title.
                return (!IsCardKnownToRunner(gameState.GetInstanceFromId(r.KnownCardId))) ? "UnknownCard" : gameState.GetInstanceFromId(r.KnownCardId)?.Info.Title;
            })));
            return responses.First();
        }
    }
}
