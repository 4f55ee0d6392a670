/*
 * Builds the delegates that steer a per-side AI search over game sessions. Two factories return
 * stop predicates: one stops once credits, hand size and clicks all reach targets, the other once
 * a run begins or the turn leaves the side. A third scores a session for one side from its
 * resources and a corporation win. The last filters candidate actions to runs-free play limited to
 * chosen card instances.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;

namespace Netrunner.Ai {
    public partial class CardStrategyHints {
        public DecisionLogic TerminateWhenTargetsReached(PlayerSide playerSide, int targetCreditsInPool, int targetCardsInHand, int targetClicks) {
            return (session, decision) => {
                // All three thresholds must hold together; hand size reads HQ for the corporation
                // and GripCountForRevealOrTrash for the runner.
                if (session.GameState.GetBaseCreditPoolForPlayer(playerSide) >= targetCreditsInPool
                    && (playerSide == PlayerSide.Corporation
                        ? session.GameState.HQ.Hand.Count
                        : session.GameState.GripCountForRevealOrTrash) >= targetCardsInHand
                    && session.GameState.GetRemainingClicks(playerSide) >= targetClicks) {
                    return true;
                }

                return false;
            };
        }

        public DecisionLogic TerminateWhenRunStartsOrTurnPasses(PlayerSide playerSide) {
            return (session, decision) => {
                // Any run state other than None ends the search, so no run is explored inside it.
                if (session.TimingEngine.GetRunState() != RunState.None) {
                    return true;
                }

                if (GetPlayerTurn(session.GameState) != playerSide) {
                    return true;
                }

                return false;
            };
        }

        public GameSession.AiEvalFuncDelegate GetPersonalBoardStateEvalFunction(PlayerSide playerSide) {
            return (session, decision, succeeded) => {
                double eval = 0;

                double creditPoolEval = session.GameState.GetBaseCreditPoolForPlayer(playerSide);
                double handSizeEval = playerSide == PlayerSide.Corporation
                    ? session.GameState.HQ.Hand.Count
                    : session.GameState.GripCountForRevealOrTrash;
                double clicksEval = session.GameState.GetRemainingClicks(playerSide);
                double boardEffectEval = playerSide == PlayerSide.Corporation
                    ? session.GameState.GetInstalledCorpCards().Count
                    : session.GameState.GetInstalledRunnerCards().Count;

                // Credits dominate: 5 credits, 3 cards, 4 clicks and 2 installed cards give 0.5 +
                // 0.03 + 0.08 + 0.06 = 0.67.
                eval += 0.1 * creditPoolEval;
                eval += 0.01 * handSizeEval;
                eval += 0.02 * clicksEval;
                eval += 0.03 * boardEffectEval;

                // Flipping around the win bonus makes a corporation win cost the runner 10: the
                // runner's 0.67 becomes -0.67, then 9.33, then -9.33 after the second flip.
                if (playerSide == PlayerSide.Runner) {
                    eval *= -1; // Flip it
                }

                // A runner win adds nothing, so only the board terms score it.
                if (session.GameState.MatchState == MatchState.Ended) {
                    if (session.GameState.MatchEndReason == MatchEndReason.CorpWinViaFlatline
                        || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaAgendaPoints
                        || session.GameState.MatchEndReason == MatchEndReason.CorpWinViaCardEffect) {
                        eval += 10;
                    }
                }

                if (playerSide == PlayerSide.Runner) {
                    eval *= -1; // Flip it again
                }

                return eval;
            };
        }

        public ClientActionFilterDelegate OnlyPermitCardInstances(PlayerSide playerSide, HashSet<int> cardInstancesPermittedToPlayOrInstall) {
            return (gameState, action, actions) => {
                // Runs are never offered, whatever the side.
                if (action.Type == PlayerActionType.Run) {
                    return false;
                }

                if (action.Type == PlayerActionType.PlayEventOrOp
                    || action.Type == PlayerActionType.InstallCorp
                    || action.Type == PlayerActionType.InstallRunner) {
                    if (!cardInstancesPermittedToPlayOrInstall.Contains(action.Card1Id)) {
                        return false;
                    }
                }

                // From the runner's side, rezzing a card the runner does not know about is also
                // rejected; actions not caught here pass.
                if (playerSide == PlayerSide.Runner
                    && action.Type == PlayerActionType.Rez
                    && !IsCardKnownToRunner(gameState.GetInstanceFromId(action.Card1Id))) {
                    return false;
                }

                return true;
            };
        }
    }
}
