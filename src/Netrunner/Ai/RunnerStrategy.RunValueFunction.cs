using Netrunner.Cards;
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Linq;

namespace Netrunner.Ai
{
    public partial class RunnerStrategy : IStrategy
    {
        private sealed partial class RunValueCalculator
        {
            /// <summary>
            /// Scores a simulated end state of a run for the Runner, in one of two modes chosen by
            /// runCalculatorFlags.AllowJackOut. With jack-out allowed, it weighs the absolute board
            /// state once access happened or no run is active. Otherwise it scores only when access
            /// happened, starting from 1 and adding weighted changes measured against the initial*
            /// baseline fields. Any other case returns 0.
            /// </summary>
            internal double RunValueFunction(GameSession session, DecisionResponse decision, bool succeeded)
            {
                // The null-conditional and ?? give 0 when the attacked server ID no longer
                // resolves to a server, so the server-growth penalty below still has a number to
                // use.
                int cardsInAttackedServerOrRoot = session.GameState.GetServerByID(attackedServerID)?.GetCardsInServerOrRoot().Count ?? 0;
                bool accessed = false;
                PlayerActionType lastActionType = PlayerActionType.None;
                // Only an AvailableActionsResponse carries a chosen action; for any other decision
                // lastActionType stays None and only succeeded can mark access.
                if (decision is AvailableActionsResponse availableActionsResponse)
                {
                    lastActionType = availableActionsResponse.ChosenAction.Type;
                    if(successfulAccessTypes.Contains(lastActionType)) {
                        accessed = true;
                    }
                }

                double retv = 0;

                // Each Corp credit costs more when the adjusted Corp total is low: with 3 adjusted
                // credits the rate is 0.007, with 10 it is 0.001.
                double creditsTriggeredPenalty = session.GameState.CorpCredits - modificationToCorpSimulationCredits < 4 ? 0.007 : 0.001;

                // Damage weighs more as the grip shrinks: with 0 cards it is 0.006 + 0.45 = 0.456
                // per point, and with 2 cards about 0.006 + 0.45 * 0.135 ≈ 0.067.
                double damagePenalty = 0.006 + 0.45 * System.Math.Exp(-1 * session.GameState.GripCountForRevealOrTrash);
                // Same decay without the floor: 1.5 at an empty grip, about 0.55 with one card.
                double coreDamagePenalty = 1.5 * System.Math.Exp(-1 * session.GameState.GripCountForRevealOrTrash);
                
                double cardsInstalledPenalty = 0.01;
                double cardsInDeckPenalty = 0.009;
                double cardsInHandPenalty = 0.009;
                double virusCounterValue = 0.003;
                double agendaScoredPenalty = 0.003;
                double runnerCreditMultiplier = 0.0065;
                double remainingClicksMultiplier = 0.008;
                double derezValueMultiplier = 0.02;
                double stealthValueMultiplier = 0.015;
                double tagPenalty = 0.024;
                double rigCardValue = 0.035;
                double hostedRunnerCardValue = 0.01;

                // A successful run counts as access even when the last action was not one of the
                // access types.
                accessed = accessed || succeeded;
                // A required final action type overrides both sources: access then holds only if
                // the last chosen action matches it, even when succeeded is true.
                if (requiredFinalActionType != PlayerActionType.None)
                {
                    accessed = (lastActionType == requiredFinalActionType);
                }

                if (runCalculatorFlags.AllowJackOut)
                {
                    // In jack-out mode the state is scored in absolute terms, with no baseline
                    // subtraction, once access happened or the timing engine reports no run.
                    if (accessed || session.TimingEngine.GetRunState() == RunState.None)
                    {
                        //The run is over but damage, etc still might come later, etc.
                        retv -= creditsTriggeredPenalty * (session.GameState.CorpCredits - modificationToCorpSimulationCredits);
                        retv -= cardsInstalledPenalty * session.GameState.GetInstalledCorpCards().Count;
                        retv -= cardsInDeckPenalty * session.GameState.RnD.Deck.Count;
                        retv -= cardsInHandPenalty * session.GameState.HQ.Hand.Count;
                        retv += virusCounterValue * session.GameState.Rig.Sum(c => c.VirusCounters);
                        retv -= agendaScoredPenalty * session.GameState.CorpScorePile.Sum(c => c.AgendaCounters);
                        retv += stealthValueMultiplier * session.GameState.Rig.Sum(c => c.GetFinalSubtypes().Contains(Subtype.Stealth) ? c.Credits : 0);
                        retv += runnerCreditMultiplier * session.GameState.RunnerCredits;
                        retv += remainingClicksMultiplier * session.GameState.GetRemainingClicks(PlayerSide.Runner);
                        // Core damage is counted here in the total and again on the next line, so
                        // each point of it costs twice the damage penalty.
                        retv -= damagePenalty * session.GameState.TurnHistory.OfType<DamageRecord>().Sum(dr => dr.AmountSuccessful);
                        retv -= damagePenalty * session.GameState.TurnHistory.OfType<DamageRecord>().Sum(dr => dr.Type == DamageType.Core ? dr.AmountSuccessful : 0);
                        retv -= tagPenalty * session.GameState.Tags;
                        retv += rigCardValue * session.GameState.Rig.Count;
                        retv += hostedRunnerCardValue * session.GameState.Rig.Sum(rc => rc.HostChildren.Count(hc => hc.Info.Side == PlayerSide.Runner));
                        // Each point of score lead is worth 0.3, far more than any per-card or
                        // per-credit weight.
                        retv += 0.3 * (session.GameState.RunnerScore - session.GameState.CorpScore);
                        retv += derezValueMultiplier * session.GameState.TurnHistory.OfType<DerezRecord>().Sum(dr => cardStrategyHints.GetRoughEstimatedValueOfRunnerTrashingCorpCard(session.GameState, dr.DerezzedCard));
                    }
                }
                else if (accessed)
                {
                    //A flatline will do here, not caring too much about what continues...
                    //Just setting this to one means that sometimes undesirable activities are carried out:
                    //For example, attempting to access a rezzed card of the attacked type, etc.
                    retv = 1;
                    // Every term here uses the change from the state recorded before the run, so
                    // an unchanged board scores exactly 1.
                    retv -= creditsTriggeredPenalty * (session.GameState.CorpCredits - modificationToCorpSimulationCredits - initialCorpCredits);
                    retv -= cardsInstalledPenalty * (session.GameState.GetInstalledCorpCards().Count - initialCorpField);
                    // Each card added to the attacked server or its root costs
                    // RUN_PATH_VALUE_THRESHOLD.
                    retv -= RUN_PATH_VALUE_THRESHOLD * (cardsInAttackedServerOrRoot - initialCardsInAttackedServerOrRoot);
                    retv -= cardsInDeckPenalty * (session.GameState.RnD.Deck.Count - initialRnDCards);
                    retv -= cardsInHandPenalty * (session.GameState.HQ.Hand.Count - initialHQCards);
                    retv += virusCounterValue * (session.GameState.Rig.Sum(c => c.VirusCounters) - initialVirusCounters);
                    retv -= agendaScoredPenalty * (session.GameState.CorpScorePile.Sum(c => c.AgendaCounters) - initialCorpAgendaCounters);
                    retv += stealthValueMultiplier * (session.GameState.Rig.Sum(c => c.GetFinalSubtypes().Contains(Subtype.Stealth) ? c.Credits : 0) - initialStealthCredits);
                    retv += runnerCreditMultiplier * (session.GameState.RunnerCredits - initialRunnerCredits);
                    retv += remainingClicksMultiplier * (session.GameState.GetRemainingClicks(PlayerSide.Runner) - initialRemainingClicks);
                    retv -= damagePenalty * (session.GameState.TurnHistory.OfType<DamageRecord>().Sum(dr => dr.AmountSuccessful) - initialDamage);
                    retv -= damagePenalty * (session.GameState.TurnHistory.OfType<DamageRecord>().Sum(dr => dr.Type == DamageType.Core ? dr.AmountSuccessful : 0) - initialCoreDamage);
                    // Grip cards gained since the start add coreDamagePenalty each and cards lost
                    // subtract it, with the rate taken at the current grip size, so losing cards
                    // costs most when the grip is nearly empty.
                    retv += coreDamagePenalty * (session.GameState.GripCountForRevealOrTrash - initialGripCards);
                    retv -= tagPenalty * (session.GameState.Tags - initialTags);
                    retv += rigCardValue * (session.GameState.Rig.Count - initialRigCards);
                    retv += hostedRunnerCardValue * (session.GameState.Rig.Sum(rc => rc.HostChildren.Count(hc => hc.Info.Side == PlayerSide.Runner)) - initialHostedRunnerCards);
                    retv += 0.3 * (session.GameState.RunnerScore - session.GameState.CorpScore - initialScoreDiff);
                    // Derezzed cards are valued by the rough worth of trashing them, summed over
                    // DerezRecords in the turn history, minus the initial total.
                    retv += derezValueMultiplier * (session.GameState.TurnHistory.OfType<DerezRecord>().Sum(dr => cardStrategyHints.GetRoughEstimatedValueOfRunnerTrashingCorpCard(session.GameState, dr.DerezzedCard)) - initialDerezzed);
                }


                    // Reaching here without either branch applying, such as in a run without
                    // access and without jack-out, leaves the value at 0.
                    return retv;
            }
        }
    }
}
