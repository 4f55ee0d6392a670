/*
 * Turns an engine request to choose cards into a heuristic answer: it declines constrained or
 * duplicate-allowing requests, resolves option ids to card instances, recovers ability context
 * from the rules state machine, and lets GetBestCardsChoiceOrNull pick the cards whose ids form
 * the response.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Ai
{
    public partial class CardStrategyHints
    {
        /// <summary>
        /// Best guess answer to an engine request for the choice of a set of cards.
        /// </summary>
        public ChooseCardsResponse GetBestChooseCardsResponseOrNull(CGameState gameState, RulesStateMachine rulesStateMachine,
            ChooseCardsRequest ccr)
        {

            // These requests get null rather than a guess, as do cases where no best choice is
            // found.
            if ((ccr.Constraints != null && ccr.Constraints.Count > 0) || ccr.AllowDuplicates)
            {
                return null;
            }

            List<CardInstance> cardOptions = new List<CardInstance>();
            foreach (int optionId in ccr.OptionIds)
            {
                // Ids with no matching instance are dropped, so the options may be fewer than
                // OptionIds.
                CardInstance cardInstance = gameState.GetInstanceFromId(optionId);
                if (cardInstance != null)
                {
                    cardOptions.Add(cardInstance);
                }
            }

            AbilityInvocationData abilityInvocationData = null;
            if (rulesStateMachine is ExecutionContext)
            {
                var ec = (ExecutionContext) rulesStateMachine;
                abilityInvocationData = ec.AbilityActivation?.Data;
            }
            else if (rulesStateMachine is ActionProcedure)
            {
                var ap = (ActionProcedure)rulesStateMachine;
                abilityInvocationData = new AbilityInvocationData(gameState, gameState.HACK_GetTimingEngine())
                {
                    SourceCard = ap.PendingAction?.Card1
                };
            }

            var bestChoice = GetBestCardsChoiceOrNull(gameState, cardOptions, abilityInvocationData, ccr.DecidingPlayer, ccr.Reason, ccr.MinToChoose, ccr.MaxToChoose);
            if (bestChoice == null)
            {
                return null;
            }

            return new ChooseCardsResponse
            {
                ChosenCards = bestChoice.Where(c => c != null).Select(c => c.InstanceID).ToList()
            };
        }
    }
}
