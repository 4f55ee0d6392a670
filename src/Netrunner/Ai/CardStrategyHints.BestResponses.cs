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
        public Func<CGameState, AvailableActionModel, List<AvailableActionModel>, bool> IsValidActionForRunBFS(HashSet<int> corpIsNotAllowedToRezTheseIceIds)
        {
            return new Func<CGameState, AvailableActionModel, List<AvailableActionModel>, bool>(delegate (CGameState gameState, AvailableActionModel action, List<AvailableActionModel> actions)
            {
                if (action.Type == PlayerActionType.AutoPump || action.Type == PlayerActionType.AutoBreak || action.Type == PlayerActionType.AutoPumpAndBreak)
                {
                    return false;
                }
                if (action.Type == PlayerActionType.ReturnAccessedCard && actions.Any((AvailableActionModel a) => (a.Type == PlayerActionType.BasicAccessTrash || (a.Type == PlayerActionType.Activate && IsCardUsefulFor(gameState, gameState.GetInstanceFromId(a.Card1Id), For.ActivateToTrashOnAccess))) && GetWhetherToTrashAccessedCard(gameState, a, actions)))
                {
                    return false;
                }
                if (action.Type == PlayerActionType.BasicAccessTrash || (action.Type == PlayerActionType.Activate && IsCardUsefulFor(gameState, gameState.GetInstanceFromId(action.Card1Id), For.ActivateToTrashOnAccess)))
                {
                    return GetWhetherToTrashAccessedCard(gameState, action, actions);
                }
                if (action.Type == PlayerActionType.PassPriority && gameState.EncounteredIce != null)
                {
                    List<int> list = new List<int>();
                    List<HistoricalRecord> list2 = gameState.TurnHistory.OfType<HistoricalRecord>();
                    list2.Reverse();
                    foreach (HistoricalRecord record in list2)
                    {
                        AbilityUsedRecord abilityUsedRecord = record as AbilityUsedRecord;
                        if (abilityUsedRecord != null)
                        {
                            if (!list.Contains(abilityUsedRecord.Card.InstanceID))
                            {
                                bool num = Regex.IsMatch(abilityUsedRecord.AbilityUsed.DescriptionString, @"\+\d+ strength");
                                list.Add(abilityUsedRecord.Card.InstanceID);
                                if (num)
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
                if (action.Type == PlayerActionType.Rez)
                {
                    CardInstance instanceFromId = gameState.GetInstanceFromId(action.Card1Id);
                    if ((instanceFromId.Info.Type != CardType.Upgrade && instanceFromId.Info.Type != CardType.ICE) || instanceFromId.Server != gameState.CurrentServer)
                    {
                        return false;
                    }
                    if (instanceFromId.Info.Type == CardType.ICE && instanceFromId.Server == gameState.CurrentServer && corpIsNotAllowedToRezTheseIceIds.Contains(instanceFromId.InstanceID))
                    {
                        return false;
                    }
                }
                if (action.Type == PlayerActionType.Activate)
                {
                    CardInstance instanceFromId2 = gameState.GetInstanceFromId(action.Card1Id);
                    if (IsCardUsefulFor(gameState, gameState.GetInstanceFromId(action.Card1Id), For.ActivateToTrashOnAccess))
                    {
                        return false;
                    }
                    CardInstance encounteredIce = gameState.EncounteredIce;
                    Ability ability = null;
                    ability = instanceFromId2.GetFinalPaidAbilities().FirstOrDefault((Ability aa) => aa.AbilityId == action.AbilityId);
                    if (encounteredIce == null)
                    {
                        if (instanceFromId2.GetFinalSubtypes().Contains(Subtype.Icebreaker))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!IsCompatibleBreakerForIce(gameState, instanceFromId2, encounteredIce, PlayerSide.Runner))
                        {
                            return false;
                        }
                        bool flag = false;
                        bool flag2 = false;
                        if (ability != null)
                        {
                            flag = Regex.IsMatch(ability.DescriptionString, @"\+\d+ strength");
                            flag2 = Regex.IsMatch(ability.DescriptionString, @"\-\d+ strength");
                        }
                        bool flag3 = gameState.HACK_GetTimingEngine().GetBrokenSubroutines().Any((bool isBroken) => isBroken);
                        if (flag || flag2)
                        {
                            if (flag3 || instanceFromId2.GetFinalStrength() >= encounteredIce.GetFinalStrength())
                            {
                                return false;
                            }
                        }
                        if (!flag3)
                        {
                            List<HistoricalRecord> list3 = gameState.TurnHistory.OfType<HistoricalRecord>();
                            list3.Reverse();
                            foreach (HistoricalRecord item in list3)
                            {
                                AbilityUsedRecord abilityUsedRecord2 = item as AbilityUsedRecord;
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
                    CardInstance instanceFromId3 = gameState.GetInstanceFromId(action.Card1Id);
                    if (IsActionExcluded(gameState, actions, action, new HashSet<For>()))
                    {
                        return false;
                    }
                }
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

        public DecisionResponse GetBestCorpResponseUntilEndOfRunOrNull(CGameState startingState, List<AvailableActionModel> allowedActionModels = null)
        {
            if (!AreNewTreesAllowed)
            {
                return null;
            }
            _ = startingState.CorpScore;
            _ = startingState.RunnerScore;
            _ = startingState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation);
            _ = startingState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
            int initialRunnerClicks = startingState.GetRemainingClicks(PlayerSide.Runner);
            int initialTags = startingState.Tags;
            int initialCardsAccessed = startingState.TurnHistory.OfType<CardAccessedRecord>().Count;
            int initialArchivesCount = startingState.Archives.Discard.Count;
            int initialHeapCount = startingState.Heap.Count;
            int initialCorpAgendaCounters = startingState.CorpScorePile.Sum((CardInstance c) => c.AgendaCounters);
            bool checkSuccess(GameSession session, DecisionResponse decision)
            {
                return session.GameState.RunState == RunState.None || session.GetCurrentRequest() == null;
            }
            bool checkTerminal(GameSession session, DecisionResponse decision)
            {
                if (session.GameState.RunState == RunState.None)
                {
                    WaitState waitState = session.TimingEngine.GetWaitState();
                    if (((waitState == null || waitState.Reason != WaitReason.Click) ? (session.TimingEngine.GetWaitState()?.Reason != WaitReason.Discard) : false) && session.GameState.MatchState != MatchState.Ended)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            HashSet<int> corpIsNotAllowedToRezTheseIceIds = (from c in startingState.HQ.Hand.Concat(startingState.Archives.Discard).Concat(startingState.Heap)
                                                             select c.InstanceID).ToHashSet();
            BreadthFirstSearch breadthFirstSearch = new BreadthFirstSearch(PlayerSide.Corporation, mCardDatabase, this, 200, 50, checkSuccess, checkTerminal, delegate (GameSession session, DecisionResponse decision, bool succeeded)
            {
                double num = session.GameState.CorpScore - session.GameState.RunnerScore;
                double num2 = session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) - session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
                int num3 = session.GameState.GetRemainingClicks(PlayerSide.Runner) - initialRunnerClicks;
                int num4 = session.GameState.Tags - initialTags;
                int num5 = session.GameState.TurnHistory.OfType<CardAccessedRecord>().Count - initialCardsAccessed;
                int num6 = session.GameState.Archives.Discard.Count - initialArchivesCount;
                int num7 = session.GameState.Heap.Count - initialHeapCount;
                int num8 = session.GameState.CorpScorePile.Sum((CardInstance c) => c.AgendaCounters) - initialCorpAgendaCounters;
                double num9 = 0.0;
                num9 += 0.1 * num;
                num9 += 0.01 * num2;
                num9 -= 0.02 * num3;
                num9 += 0.024 * num4;
                num9 -= 0.05 * num5;
                num9 -= 0.04 * num6;
                num9 += 0.03 * num7;
                num9 += 0.05 * num8;
                if (session.GameState.MatchState == MatchState.Ended)
                {
                    if (session.GameState.MatchEndReason == MatchEndReason.CorpWinViaFlatline || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaAgendaPoints || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaCardEffect)
                    {
                        num9 += 10.0;
                    }
                    else if (session.GameState.MatchEndReason == MatchEndReason.RunnerWinViaAgendaPoints || session.GameState.MatchEndReason == MatchEndReason.RunnerWinViaCardEffect || session.GameState.MatchEndReason == MatchEndReason.RunnerWinViaDeck)
                    {
                        num9 -= 10.0;
                    }
                }
                return num9;
            }, BreadthFirstSearch.LogMode.Concise)
            {
                ProgressFunc = ProgressFunc,
                ValidRootAction = (Func<CGameState, AvailableActionModel, List<AvailableActionModel>, bool>)delegate (CGameState gameState, AvailableActionModel action, List<AvailableActionModel> actions)
                {
                    return allowedActionModels == null || allowedActionModels.Contains(action);
                },
                ValidNonRootAction = IsValidActionForRunBFS(corpIsNotAllowedToRezTheseIceIds)
            };
            RunPath runPath = breadthFirstSearch.GetBestActions(startingState.HACK_GetGameSession(), 0, 0);
            if (runPath.BFSNodes.Count == 0)
            {
                throw new Exception("MCST found 0 responses");
            }
            return runPath.BFSNodes[0].Response;
        }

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
            double initialScoreDifference = gameState.CorpScore - gameState.RunnerScore;
            double initialCreditDifference = gameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) - gameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
            double initialInstalledCardsDifference = gameState.GetInstalledCorpCards().Count - gameState.GetInstalledRunnerCards().Count;
            double initialHandDifference = gameState.HQ.Hand.Count - gameState.GripCountForRevealOrTrash;
            double initialDeckDifference = gameState.RnD.Deck.Count - gameState.Stack.Count;
            BreadthFirstSearch breadthFirstSearch = new BreadthFirstSearch(playerSide, mCardDatabase, this, 100, 10, checkSuccess, checkTerminal, delegate (GameSession session, DecisionResponse decision, bool succeeded)
            {
                double num = session.GameState.CorpScore - session.GameState.RunnerScore;
                double num2 = session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation) - session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner);
                double num3 = session.GameState.GetInstalledCorpCards().Count - session.GameState.GetInstalledRunnerCards().Count;
                double num4 = session.GameState.HQ.Hand.Count - session.GameState.GripCountForRevealOrTrash;
                double num5 = session.GameState.RnD.Deck.Count - session.GameState.Stack.Count;
                double num6 = 0.0;
                num6 += 0.1 * (num - initialScoreDifference);
                num6 += 0.01 * (num2 - initialCreditDifference);
                num6 += 0.02 * (num3 - initialInstalledCardsDifference);
                num6 += 0.03 * (num4 - initialHandDifference);
                num6 += 0.01 * (num5 - initialDeckDifference);
                if (session.GameState.MatchState == MatchState.Ended && (session.GameState.MatchEndReason == MatchEndReason.CorpWinViaFlatline || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaAgendaPoints || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaCardEffect))
                {
                    num6 += 10.0;
                }
                if (playerSide == PlayerSide.Runner)
                {
                    num6 *= -1.0;
                }
                return num6;
            }, BreadthFirstSearch.LogMode.Concise)
            {
                ProgressFunc = progressFunc,
                ValidRootAction = (Func<CGameState, AvailableActionModel, List<AvailableActionModel>, bool>)((CGameState k, AvailableActionModel action, List<AvailableActionModel> actions) => true),
                ValidNonRootAction = delegate (CGameState actionGameState, AvailableActionModel action, List<AvailableActionModel> actions)
                {
                    if (action.Type == PlayerActionType.PassPriority)
                    {
                        return false;
                    }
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

        public SelectCreditSourcesResponse GetBestSelectCreditSourcesResponse(CGameState gameState, SelectCreditSourcesRequest creds, bool allowNull = false, Action<string> logFunc = null)
        {
            SelectCreditSourcesResponse selectCreditSourcesResponse = new SelectCreditSourcesResponse
            {
                ChosenSources = new List<CreditSource>()
            };
            int num = creds.AmountToPay;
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
                logFunc($"Spending {num} from sources in this order: " + string.Join(", ", queue.Select(delegate (CreditSource src)
                {
                    string str = ((src.Type == CreditSourceType.Card) ? gameState.GetInstanceFromId(src.CardId).Info.Title : ((src.Type != CreditSourceType.BadPublicity) ? ((src.Type != CreditSourceType.Temp) ? "Pool" : "Temp") : "BadPublicity"));
                    return str + $" ({src.Amount})";
                })));
            }
            while (num > 0 && queue.Count > 0)
            {
                CreditSource nextSource = queue.Dequeue();
                if (nextSource.Type == CreditSourceType.Card && selectCreditSourcesResponse.ChosenSources.Any((CreditSource chosen) => chosen.CardId == nextSource.CardId))
                {
                    continue;
                }
                int num2 = Math.Min(num, nextSource.Amount);
                CreditSource item = new CreditSource
                {
                    Amount = num2,
                    CardId = nextSource.CardId,
                    Type = nextSource.Type
                };
                selectCreditSourcesResponse.ChosenSources.Add(item);
                num -= num2;
            }
            if (num == 0)
            {
                return selectCreditSourcesResponse;
            }
            if (allowNull)
            {
                return null;
            }
            throw new Exception("Was not able to choose sources for payment");
        }

        public ChooseNextAccessResponse GetBestNextAccessResponse(CGameState gameState, ChooseNextAccessRequest nextAcc, bool useHistory = false, Action<string> logFunc = null)
        {
            List<ChooseNextAccessResponse> list = new List<ChooseNextAccessResponse>();
            foreach (NextAccessChoiceType availableType in nextAcc.AvailableTypes)
            {
                if (availableType == NextAccessChoiceType.KnownCard)
                {
                    foreach (int knownCardId in nextAcc.KnownCardIds)
                    {
                        list.Add(new ChooseNextAccessResponse
                        {
                            ChoiceType = availableType,
                            KnownCardId = knownCardId
                        });
                    }
                }
                else
                {
                    list.Add(new ChooseNextAccessResponse
                    {
                        ChoiceType = availableType,
                        KnownCardId = -1
                    });
                }
            }
            list = list.OrderBy(delegate (ChooseNextAccessResponse r)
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
                if (card == null || !useHistory || !card.IsInstalled())
                {
                    return 0;
                }
                return GetTurnCorpCardWasInstalled(gameState, card);
            }).ToList();
            logFunc?.Invoke("Preferred access order: " + string.Join(", ", list.Select(delegate (ChooseNextAccessResponse r)
            {
                if (r.ChoiceType != NextAccessChoiceType.KnownCard)
                {
                    return r.ChoiceType.ToString();
                }
                return (!IsCardKnownToRunner(gameState.GetInstanceFromId(r.KnownCardId))) ? "UnknownCard" : gameState.GetInstanceFromId(r.KnownCardId)?.Info.Title;
            })));
            return list.First();
        }
    }
}
