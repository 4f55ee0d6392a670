/*
 * Searches ahead from the current game state for a Corp line of play that wins, scores, deals
 * damage, trashes Runner cards, gains credits on the Runner or sets up a win condition. It returns
 * the first response of that line, or null. Each quantity the search judges is snapshotted from
 * the starting state first, and every check works on the change since then. A BreadthFirstSearch
 * is built with a success predicate, a predicate that flags states where a line ends, and a
 * scoring function. Action and card-choice filters then narrow what it explores; on Runner turns
 * only clicking for credits, purging or passing is allowed. When the found path succeeds and its
 * first node's value beats CorpStrategyParameters.ScoreTrashKillReponseMinScore, the rest of the
 * path is kept in CorpPathCache.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// A non-null result needs two things: the path's last node succeeded, and its first node's
        /// value exceeds the threshold. When additionalSuccessCondition is given, it must hold for
        /// any state to count as a success.
        /// </summary>
        private DecisionResponse GetBestScoreTrashKillResponseOrNullInternal(CGameState startingGameState, int turnsToLookAhead, Func<GameSession, DecisionResponse, bool> additionalSuccessCondition = null)
        {
            // R&D cards the Corp does not know about at the start. The install and play filters
            // below reject such a card once it has been drawn in the simulation, so a plan cannot
            // rely on a card drawn blind.
            var cardIdsCorpIsNotAllowedToDrawThenPlayOrInstall = startingGameState.RnD.Deck.Where(c => !IsCardKnownToCorp(c)).Select(c => c.InstanceID).ToHashSet();

            // While the state is in one of these turn states, the look-ahead cutoff near the end
            // of the second predicate does not end the branch.
            var cleanupStates = new HashSet<TurnState>
            {
                TurnState.CorpPreTurnBeginsWindow,
                TurnState.CorpTurnBeginsCheckpoint,
            };

            // Baselines. Damage, trashes, ability value and draws are summed over the whole
            // starting TurnHistory, so only what is added during the search counts later.
            var initialCorpScore = startingGameState.CorpScore;
            var initialRunnerScore = startingGameState.RunnerScore;
            var initialDamage = startingGameState.TurnHistory.OfType<DamageRecord>().Sum(d => d.AmountSuccessful);
            var initialCountOfTrashedRunnerCards = startingGameState.TurnHistory.OfType<TrashRecord>().Count(t => t.Reason != TrashReason.Damage && t.TrashedCard.Info.Side == PlayerSide.Runner);
            var initialValueOfTrashedRunnerCards = startingGameState.TurnHistory.OfType<TrashRecord>().Sum(t => t.Reason != TrashReason.Damage && t.TrashedCard.Info.Side == PlayerSide.Runner ? t.TrashedCard.Info.Cost : 0);
            var initialTotalAdvancementTokens = startingGameState.GetInstalledCorpCards().Sum(card => card.Info.Type == CardType.Agenda ? card.AdvancementTokens : 0);
            // Agenda points on installed agendas whose server has no ice. A card with no Server
            // compares null against 0, which is false, so it adds nothing.
            var initialUnprotectedPrintedAgendaPoints = startingGameState.GetInstalledCorpCards().Sum(card => (card.Info.Type == CardType.Agenda && card.Server?.Ice.Count == 0 ? card.Info.AgendaPoints : 0));
            var initialRemainingClicks = startingGameState.GetRemainingClicks(PlayerSide.Corporation);
            var initialTags = startingGameState.Tags;
            var initialCorpCreditValue = CreditValue(startingGameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation));
            var initialRunnerCreditValue = CreditValue(startingGameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner));
            var initialWinConditions = startingGameState.GetInstalledCorpCards().Count(c => IsCardUsefulFor(startingGameState, c, For.WinCondition));
            var initialAbilityUseValue = startingGameState.TurnHistory.OfType<AbilityUsedRecord>().Where(r => r.Card != null).Sum(r => GetAbilityUseValue(startingGameState, r.Card, r.Card.Server));
            var initialTurnNumber = startingGameState.TurnNumber;
            var initialCorpHandCount = startingGameState.HQ.Hand.Count;
            var initialCorpDraws = startingGameState.TurnHistory.OfType<CardDrawRecord>().Count(r => r.Card.Info.Side == PlayerSide.Corporation);
            var initialCorpAgendaCounters = startingGameState.CorpScorePile.Sum(card => card.AgendaCounters);

            // The first lambda decides success. Its tests run in order and the first decisive one
            // wins.
            var bfsCorp = new BreadthFirstSearch(PlayerSide.Corporation, mCardDatabase, this, 400, 100, (session, decision) =>
            {
                // The extra condition acts as a gate: if it is supplied and fails, none of the
                // later gains can make the state a success.
                if (additionalSuccessCondition != null && !additionalSuccessCondition(session, decision))
                {
                    return false;
                }

                if (session.GameState.MatchState == MatchState.Ended)
                {
                    // Any of the three Corp win reasons ends the search as a success.
                    if (session.GameState.MatchEndReason == MatchEndReason.CorpWinViaFlatline
                        || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaAgendaPoints
                        || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaCardEffect)
                    {
                        return true;
                    }
                }

                // This check comes before the gain checks, so a line that put an agenda into an
                // iceless server is rejected even if it also dealt damage or trashed cards.
                if (session.GameState.TurnHistory.OfType<InstallRecord>().Any(ir => ir.InstalledCard.Info.Type == CardType.Agenda && ir.InstalledCard.IsInstalled() && ir.TargetServer?.Ice.Count == 0))
                {
                    // Installed an agenda in the open, break
                    return false;
                }

                // The comparison is against the starting total, so one new point of successful
                // damage is enough.
                if (session.GameState.TurnHistory.OfType<DamageRecord>().Sum(d => d.AmountSuccessful) > initialDamage)
                {
                    return true;
                }

                // Measured by the printed cost of Runner cards trashed for reasons other than
                // damage, not by how many were trashed.
                if (session.GameState.TurnHistory.OfType<TrashRecord>().Sum(t => t.Reason != TrashReason.Damage && t.TrashedCard.Info.Side == PlayerSide.Runner ? t.TrashedCard.Info.Cost : 0) > initialValueOfTrashedRunnerCards)
                {
                    return true;
                }

                if (session.GameState.GetInstalledCorpCards().Count(c => IsCardUsefulFor(session.GameState, c, For.WinCondition)) > initialWinConditions)
                {
                    return true;
                }

                // The Corp's gain in credit value minus the Runner's gain must exceed
                // CreditValue(4). Both sides are converted through CreditValue before the
                // difference is taken.
                if ((CreditValue(session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation)) - initialCorpCreditValue) - (CreditValue(session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner)) - initialRunnerCreditValue) > CreditValue(4))
                {
                    return true;
                }

                if (session.GameState.RunnerScore < initialRunnerScore)
                {
                    return true;
                }

                // Choosing the Score action counts as success at once, before its result shows in
                // CorpScore.
                if (decision is AvailableActionsResponse availableActionsResponse && availableActionsResponse.ChosenAction.Type == PlayerActionType.Score)
                {
                    return true;
                }

                return false;
            }, (session, decision) =>
            {
                // The second lambda flags states where a line ends. On the Corp's own turn,
                // clicking for credits ends it.
                if (session.TimingEngine.GetCurrentTurn()?.ActivePlayer == PlayerSide.Corporation)
                {
                    if (decision is AvailableActionsResponse availableActionsResponse && availableActionsResponse.ChosenAction.Type == PlayerActionType.ClickForCredit)
                    {
                        return true;
                    }
                }
                // During the Runner's turn, the checks below read LastTurnHistory and weigh it
                // against the starting baselines.
                if (session.TimingEngine.GetCurrentTurn()?.ActivePlayer == PlayerSide.Runner)
                {
                    if (session.GameState.LastTurnHistory.OfType<DamageRecord>().Sum(d => d.AmountSuccessful) - initialDamage > 0)
                    {
                        return true;
                    }
                    if (session.GameState.LastTurnHistory.OfType<TagRecord>().Sum(d => d.ActualTags) > 0)
                    {
                        return true;
                    }
                    if (session.GameState.LastTurnHistory.OfType<TrashRecord>().Count(t => t.Reason != TrashReason.Damage && t.TrashedCard.Info.Side == PlayerSide.Runner) - initialCountOfTrashedRunnerCards > 0)
                    {
                        return true;
                    }
                    foreach (var installedAgenda in session.GameState.GetInstalledCorpCards().Where(c => c.Info.Type == CardType.Agenda))
                    {
                        // An unadvanced agenda needs StrongServerProtectionThresholdUnadvanced;
                        // one with any advancement token needs the Advanced threshold.
                        var strengthRequired = installedAgenda.AdvancementTokens == 0 ? CorpStrategyParameters.StrongServerProtectionThresholdUnadvanced : CorpStrategyParameters.StrongServerProtectionThresholdAdvanced;
                        // An agenda counts as just touched if it was installed, received an
                        // advancement token or was advanced in the last turn's records.
                        if (session.GameState.LastTurnHistory.OfType<InstallRecord>().Any(ir => ir.InstalledCard == installedAgenda)
                            || session.GameState.LastTurnHistory.OfType<TokenRecord>().Any(tr => tr.TokenType == CounterType.Advancement && tr.Destination == installedAgenda)
                            || session.GameState.LastTurnHistory.OfType<AdvanceRecord>().Any(ar => ar.AdvancedCard == installedAgenda))
                        {
                            // Agenda was just installed or was advanced
                            var server = session.GameState.GetServerByCardInstance(installedAgenda);
                            var agendaProtectionValue = GetServerCurrentProtectionValue(session.GameState, server);
                            // A freshly touched agenda behind protection below the required value
                            // ends the line.
                            if (agendaProtectionValue < strengthRequired)
                            {
                                return true;
                            }
                        }
                    }
                }

                // Example: if the search starts on turn 4 with turnsToLookAhead 1, lines end from
                // turn 6 onward, except in the two cleanup states.
                if (session.GameState.TurnNumber - initialTurnNumber > turnsToLookAhead 
                    && !cleanupStates.Contains(session.GameState.TurnState))
                {
                    return true;
                }

                return false;
            }, (session, decision, succeeded) =>
            {
                // The third lambda scores a state. While the Runner is active, records for damage,
                // trashes and abilities are read from LastTurnHistory; otherwise TurnHistory is
                // used.
                var historyToUse = session.GameState.TurnHistory;
                if (session.TimingEngine.GetCurrentTurn()?.ActivePlayer == PlayerSide.Runner)
                {
                    historyToUse = session.GameState.LastTurnHistory;
                }

                // Agenda points weigh 1.0 for the Corp and -0.9 for the Runner. A Corp win adds a
                // flat 10 on top.
                double score = 1.0 * (session.GameState.CorpScore - initialCorpScore);
                score -= 0.9 * (session.GameState.RunnerScore - initialRunnerScore);
                if (session.GameState.MatchState == MatchState.Ended)
                {
                    if (session.GameState.MatchEndReason == MatchEndReason.CorpWinViaFlatline
                        || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaAgendaPoints
                        || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaCardEffect)
                    {
                        score += 10;
                    }
                }

                var corpCards = session.GameState.GetInstalledCorpCards();
                var unprotectedPrintedAgendaPoints = corpCards.Sum(card => (card.Info.Type == CardType.Agenda && card.Server?.Ice.Count == 0 ? card.Info.AgendaPoints : 0));
                // Example: leaving a 2-point agenda in an iceless server costs 0.2.
                score -= 0.1 * (unprotectedPrintedAgendaPoints - initialUnprotectedPrintedAgendaPoints);
                // Each new win-condition card adds 5, the largest per-unit weight after a win.
                score += 5 * (corpCards.Count(c => IsCardUsefulFor(session.GameState, c, For.WinCondition)) - initialWinConditions);
                var totalAdvancementTokens = corpCards.Sum(card => card.Info.Type == CardType.Agenda ? card.AdvancementTokens : 0);
                score += 0.02 * (totalAdvancementTokens - initialTotalAdvancementTokens);

                score += 0.05 * (historyToUse.OfType<DamageRecord>().Sum(d => d.AmountSuccessful) - initialDamage);
                score += 0.15 * (historyToUse.OfType<TrashRecord>().Count(t => t.Reason != TrashReason.Damage && t.TrashedCard.Info.Side == PlayerSide.Runner) - initialCountOfTrashedRunnerCards);
                score += 0.01 * (historyToUse.OfType<TrashRecord>().Sum(t => t.Reason != TrashReason.Damage && t.TrashedCard.Info.Side == PlayerSide.Runner ? t.TrashedCard.Info.Cost : 0) - initialValueOfTrashedRunnerCards);
                // Tag weight per new tag: 0.08 if the Corp still has clicks and the Runner started
                // untagged, 0.06 if the Corp has clicks but the Runner was already tagged, and
                // 0.04 with no clicks left. Example: two new tags from zero with clicks left add
                // 0.16.
                score += (session.GameState.GetRemainingClicks(PlayerSide.Corporation) > 0 ? initialTags == 0 ? 0.08 : 0.06 : 0.04) * (session.GameState.Tags - initialTags);
                score += 0.05 * (CreditValue(session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Corporation)) - initialCorpCreditValue);
                // Runner credit gains cost 0.4 per unit of credit value, against 0.05 per unit
                // gained by the Corp.
                score -= 0.4 * (CreditValue(session.GameState.GetBaseCreditPoolForPlayer(PlayerSide.Runner)) - initialRunnerCreditValue);
                score += 0.03 * (session.GameState.GetRemainingClicks(PlayerSide.Corporation) - initialRemainingClicks);
                score += 1.0 * (historyToUse.OfType<AbilityUsedRecord>().Where(r => r.Card != null).Sum(r => GetAbilityUseValue(session.GameState, r.Card, r.Card.Server)) - initialAbilityUseValue);
                score += 0.01 * (session.GameState.HQ.Hand.Count - initialCorpHandCount);
                score += 0.015 * (session.GameState.CorpScorePile.Sum(card => card.AgendaCounters) - initialCorpAgendaCounters);
                // Corp draws are always read from TurnHistory, whichever player is active.
                score += 0.02 * (session.GameState.TurnHistory.OfType<CardDrawRecord>().Count(r => r.Card.Info.Side == PlayerSide.Corporation) - initialCorpDraws);

                // Each elapsed turn costs 0.01, so between otherwise equal lines the shorter one
                // ranks higher.
                score -= 0.01 * (session.GameState.TurnNumber - initialTurnNumber);

                return score;
            }
            , BreadthFirstSearch.LogMode.Concise)
            {
                ProgressFunc = ProgressFunc,
            };

            // One filter serves both root and deeper actions. It returns whether the search may
            // try an action in a state, given all offered actions.
            bfsCorp.ValidRootAction = bfsCorp.ValidNonRootAction = (gameState, action, actions) =>
            {
                var session = gameState.HACK_GetGameSession();
                var currentTurn = session.TimingEngine.GetCurrentTurn();
                // On the Runner's turn only one action type plus PassPriority is explored. That
                // type is Purge when the Runner's GetCurrentOverDraw is below zero and the Stack
                // is non-empty, and ClickForCredit otherwise.
                if (currentTurn?.ActivePlayer == PlayerSide.Runner)
                {
                    var desiredActionType = PlayerActionType.ClickForCredit;
                    if (GetCurrentOverDraw(gameState, PlayerSide.Runner) < 0 && gameState.Stack.Count > 0)
                    {
                        desiredActionType = PlayerActionType.Purge;
                    }

                    return action.Type == desiredActionType || action.Type == PlayerActionType.PassPriority;
                }
                else
                {
                    // Corp clicks for credits and tag-trashes are always explored; clicks to draw
                    // and purges never are.
                    if (action.Type == PlayerActionType.ClickForCredit)
                    {
                        return true;
                    }
                    else if (action.Type == PlayerActionType.ClickToDraw || action.Type == PlayerActionType.Purge)
                    {
                        return false;
                    }
                    else if (action.Type == PlayerActionType.TagTrash)
                    {
                        return true;
                    }
                    else if (action.Type == PlayerActionType.Rez)
                    {
                        var cardToRez = gameState.GetInstanceFromId(action.Card1Id);
                        // Ambush cards are never rezzed by the search, even when offered.
                        if (cardToRez.GetFinalSubtypes().Contains(Subtype.Ambush))
                        {
                            return false;
                        }

                        // If the action was offered to us, roll with it!
                        var actionsRequest = session.GetCurrentRequest() as AvailableActionsRequest;
                        // A rez offered in the current request is taken unless IsActionExcluded
                        // rejects it for every purpose. The checks after this point apply only to
                        // rezzes that are not in that request.
                        if (actionsRequest != null && actionsRequest.Actions.Contains(action))
                        {
                            if (IsActionExcluded(gameState, actionsRequest.Actions, action, GetAllPurposes()))
                            {
                                return false;
                            }
                            return true;
                        }

                        // Rez scoring upgrades in order to score
                        var cardRezingServer = cardToRez.Server;
                        if (cardRezingServer != null)
                        {
                            // A scoring upgrade is rezzed only when a Score action is also
                            // available.
                            if (actions.Any(a => a.Type == PlayerActionType.Score)
                                && IsScoringUpgrade(gameState, cardToRez, cardRezingServer))
                            {
                                return true;
                            }
                        }

                        // Rez any hostile
                        if (cardToRez.GetFinalSubtypes().Contains(Subtype.Hostile))
                        {
                            return true;
                        }

                        // Rez what you can early
                        if ((gameState.TurnNumber - initialTurnNumber) < 1
                            ? IsCardUsefulFor(gameState, cardToRez, For.FastAdvanceNow)
                            : IsCardUsefulFor(gameState, cardToRez, For.FastAdvanceLater))
                        {
                            return true;
                        }

                        return false;
                    }
                    else if (action.Type == PlayerActionType.Advance)
                    {
                        // Only the agenda or hostile card needing the fewest further advancements
                        // is advanced; on a tie, the first one offered wins. If no card qualifies,
                        // the id is null and no Advance passes. Example: agendas needing 1 and 3
                        // leave only the first open.
                        var firstCardInstanceID = actions
                            .Where(aam => aam.Type == PlayerActionType.Advance && aam.Card1Id != -1)
                            .Select(aam => gameState.GetInstanceFromId(aam.Card1Id))
                            .Where(c => (c.Info.Type == CardType.Agenda || c.GetFinalSubtypes().Contains(Subtype.Hostile)) && GetAdvancementStillRequired(gameState, c) > 0)
                            .OrderBy(c => GetAdvancementStillRequired(gameState, c))
                            .FirstOrDefault()?.InstanceID;

                        return action.Card1Id == firstCardInstanceID;
                    }
                    else if (action.Type == PlayerActionType.Activate)
                    {
                        var cardToActivate = gameState.GetInstanceFromId(action.Card1Id);

                        // Always activate hostiles
                        if (cardToActivate.GetFinalSubtypes().Contains(Subtype.Hostile))
                        {
                            // Hostile cards are always activated; other cards only if they help
                            // fast advancing now.
                            return true;
                        }

                        // Activate what you can that will help you to score
                        if (IsCardUsefulFor(gameState, cardToActivate, For.FastAdvanceNow))
                        {
                            return true;
                        }

                        return false;
                    }
                    else if (action.Type == PlayerActionType.PassPriority)
                    {
                        var request = gameState.HACK_GetGameSession().GetCurrentRequest();
                        // When the Corp decides and a Score action exists, passing is refused
                        // while a scoring upgrade in that card's server can still be rezzed, which
                        // forces the rez first. Otherwise the pass falls through to the hint check
                        // below.
                        if (request.DecidingPlayer == PlayerSide.Corporation)
                        {
                            var scoreAction = actions.FirstOrDefault(a => a.Type == PlayerActionType.Score);
                            if (scoreAction != null)
                            {
                                var scoreCard = gameState.GetInstanceFromId(scoreAction.Card1Id);
                                var actionServer = gameState.GetServerByCardInstance(scoreCard);
                                if (actions.Any(rezAction => rezAction.Type == PlayerActionType.Rez && IsScoringUpgrade(gameState, gameState.GetInstanceFromId(rezAction.Card1Id), actionServer)))
                                {
                                    // Don't pass priority to end the turn if there's a scoring upgrade to rez
                                    return false;
                                }
                            }
                        }
                    }
                    else if (action.Type == PlayerActionType.Score)
                    {
                        // A Score action is refused while a scoring upgrade in the scored card's
                        // server can still be rezzed; otherwise it is refused only when excluded,
                        // and then falls through to the hint check.
                        var scoreAction = actions.FirstOrDefault(a => a.Type == PlayerActionType.Score);
                        if (scoreAction != null)
                        {
                            var scoreCard = gameState.GetInstanceFromId(scoreAction.Card1Id);
                            var actionServer = gameState.GetServerByCardInstance(scoreCard);
                            if (actions.Any(rezAction => rezAction.Type == PlayerActionType.Rez && IsScoringUpgrade(gameState, gameState.GetInstanceFromId(rezAction.Card1Id), actionServer)))
                            {
                                // Don't score if scoring upgrade to rez
                                return false;
                            }
                        }

                        if (IsActionExcluded(gameState, actions, action, new HashSet<For>()))
                        {
                            return false;
                        }
                    }
                    else if (action.Type == PlayerActionType.InstallCorp)
                    {
                        if (cardIdsCorpIsNotAllowedToDrawThenPlayOrInstall.Contains(action.Card1Id)
                            && gameState.TurnHistory.Any<CardDrawRecord>(cdr => cdr.Card.InstanceID == action.Card1Id))
                        {
                            return false;
                        }

                        var server = gameState.GetServerByID(action.ServerId);
                        var installCard = gameState.GetInstanceFromId(action.Card1Id);
                        // A unique card is never installed while a card of the same title sits in
                        // any remote root.
                        if (installCard != null && installCard.Info.IsUnique && gameState.RemoteServers.Any(s => s.Root.Any(c => c.Info.Title == installCard.Info.Title)))
                        {
                            return false;
                        }

                        if (server != null)
                        {
                            // Once some remote holds an agenda, an install that names a server is
                            // allowed only for a scoring upgrade that is not excluded.
                            if (gameState.RemoteServers.Any(s => s.Root.Any(c => c.Info.Type == CardType.Agenda)))
                            {
                                if (IsScoringUpgrade(gameState, installCard, server) && !IsActionExcluded(gameState, actions, action, new HashSet<For> { For.ScoringUpgrade }))
                                {
                                    return true;
                                }
                                return false;
                            }
                        }

                        // Install agenda remote to enable scoring or scoring in later turn if already one installed
                        if (installCard.Info.Type == CardType.Agenda)
                        {
                            // A second agenda is not installed while an installed one needs no
                            // more advancements than the new one's cost. Example: one needing 2
                            // blocks a new agenda of cost 3.
                            if(gameState.GetInstalledCorpCards().Any(c => c.Info.Type == CardType.Agenda && GetAdvancementStillRequired(gameState, c) <= installCard.Info.AdvancementCost))
                            {
                                // Already one we can fast advance
                                return false;
                            }

                            // A null server means a new remote. An existing server must hold no
                            // agenda and pass IsScoringServer.
                            if (server == null || (server.Root.None(c => c.Info.Type == CardType.Agenda) && IsScoringServer(gameState, server)))
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                    else if (action.Type == PlayerActionType.PlayEventOrOp)
                    {
                        if (cardIdsCorpIsNotAllowedToDrawThenPlayOrInstall.Contains(action.Card1Id)
                            && gameState.TurnHistory.Any<CardDrawRecord>(cdr => cdr.Card.InstanceID == action.Card1Id))
                        {
                            return false;
                        }

                        bool playIt = false;
                        var playPurposes = new HashSet<For>
                        {
                            For.DamageOperation,
                            For.TagOperation,
                            For.TagPunishment,
                            For.FastAdvanceNow,
                        };
                        var cardToPlay = gameState.GetInstanceFromId(action.Card1Id);

                        // An operation is played only if it is not excluded and is useful for at
                        // least one of the four purposes.
                        if (!IsActionExcluded(gameState, actions, action, playPurposes))
                        {
                            foreach (var reason in playPurposes)
                            {
                                if (IsCardUsefulFor(gameState, cardToPlay, reason))
                                {
                                    playIt = true;
                                    break;
                                }
                            }
                        }

                        // Prefer to play on high value cards
                        if (playIt)
                        {
                            // An untargeted version is allowed only when the same card has no
                            // targeted version on offer.
                            if (action.Card2Id == -1)
                            {
                                return !actions.Exists(aam => aam.Card1Id == action.Card1Id && aam.Card2Id != -1);
                            }
                            else if (gameState.GetInstanceFromId(action.Card2Id).Info.Side == PlayerSide.Runner)
                            {
                                // For Runner targets, only the most expensive target is explored.
                                // Example: targets costing 2 and 5 leave only the one costing 5;
                                // on equal cost, the first listed wins.
                                return action.Card2Id == gameState
                                    .GetInstanceListFromIds(actions.Where(aam => aam.Card1Id == action.Card1Id && aam.Card2Id != -1).Select(aam => aam.Card2Id))
                                    .OrderByDescending(c => c.Info.Cost)
                                    .First().InstanceID;
                            }
                            else
                            {
                                return IsPreferredCardTarget(gameState, action.Card2Id);
                            }
                        }
                        return false;
                    }
                    else if (action.Type == PlayerActionType.SelectTrigger)
                    {
                        if (IsActionExcluded(gameState, actions, action, new HashSet<For>()))
                        {
                            return false;
                        }
                    }
                }

                // Corp triggers and passes must match the hint model chosen among just the trigger
                // and pass actions. If the hints pick nothing, any of them may be explored.
                if (action.Type == PlayerActionType.SelectTrigger || action.Type == PlayerActionType.PassPriority)
                {
                    // Respect the strategy hints
                    var hintData = new AvailableActionsHintData(gameState, actions.Where(aam => aam.Type == PlayerActionType.SelectTrigger || aam.Type == PlayerActionType.PassPriority).ToList());
                    var bestActionModel = GetBestAvailableActionModelOrNull(hintData, For.SelectTrigger);
                    if (bestActionModel != null && action != bestActionModel)
                    {
                        return false;
                    }
                }

                return true;
            };

            // Filters card choices. An empty choice is always rejected, and any choice is accepted
            // when cards are trashed during an install.
            bfsCorp.ValidCards = (simulatedGameState, cardIds, reason) =>
            {
                if (cardIds.Count < 1)
                {
                    return false;
                }

                if (reason == ChooseCardsRequestReason.InstallTrash)
                {
                    // All cards can be trashed
                    return true;
                }

                AbilityInvocationData dataToUse = null;

                // The ability context comes from the top of the timing engine's state stack. With
                // an ExecutionContext it is that activation's data; with an ActionProcedure it is
                // new data whose SourceCard is the pending action's first card. Otherwise it stays
                // null.
                var stateMachines = simulatedGameState.HACK_GetTimingEngine().DEBUG_GetStateStack();
                if (stateMachines.Count > 0)
                {
                    var dataSource = stateMachines[stateMachines.Count - 1];
                    if (dataSource is ExecutionContext executionContext)
                    {
                        dataToUse = executionContext.AbilityActivation?.Data;
                    }
                    else if (dataSource is ActionProcedure action)
                    {
                        dataToUse = new AbilityInvocationData(simulatedGameState, simulatedGameState.HACK_GetTimingEngine())
                        {
                            SourceCard = action.PendingAction?.Card1,
                        };
                    }
                }

                var session = simulatedGameState.HACK_GetGameSession();
                // The choice is accepted when GetBestCardsChoiceOrNull finds any choice among
                // these cards for the deciding player, or when any of them is a preferred target.
                if (GetBestCardsChoiceOrNull(simulatedGameState, simulatedGameState.GetInstanceListFromIds(cardIds), dataToUse, session.GetCurrentRequest().DecidingPlayer, reason) != null)
                {
                    return true;
                }

                foreach (var card in cardIds)
                {
                    if (IsPreferredCardTarget(simulatedGameState, card))
                    {
                        return true;
                    }
                }

                return false;
            };

            // The search is run on the game session behind the starting state.
            var pathCorp = bfsCorp.GetBestActions(startingGameState.HACK_GetGameSession());
            if (pathCorp.BFSNodes.Count > 0)
            {
                var lastNode = pathCorp.BFSNodes[pathCorp.BFSNodes.Count - 1];
                if (lastNode.Succeeded)
                {
                    if (pathCorp.BFSNodes[0].Value > CorpStrategyParameters.ScoreTrashKillReponseMinScore)
                    {
                        var response = pathCorp.BFSNodes[0].Response;

                        // The returned response is removed from the cached path, so CorpPathCache
                        // holds only the steps that follow it.
                        CorpPathCache = pathCorp;
                        CorpPathCache.BFSNodes.RemoveAt(0);

                        return response;
                    }
                }
            }

            return null;
        }
    }
}
