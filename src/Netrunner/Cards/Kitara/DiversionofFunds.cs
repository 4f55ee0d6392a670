/*
 * Costs a double to play and starts a run on HQ. On a successful HQ run it registers an optional
 * breach replacement. In that replacement the runner picks an amount, the corporation loses that
 * many credits, and the runner then gains the same number.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Kitara
{
    internal class DiversionofFunds : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            CardDefinitionUtilities.Instruction_RunHQ(AddPlayAbility());

            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(dtData => dtData.GameState.CurrentServer is HQ)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        private Ability BreachReplacementGenerator()
        {
            return CreateBreachReplacementTrigger()
                .Optional()
                .Instruction()
                .Choice("DrainAmount", dtData => new NumericDecisionRequest
                {
                    Minimum = 0,
                    Maximum = Math.Min(dtData.GameState.CorpCredits, 5),
                    DecidingPlayer = PlayerSide.Runner
                })
                .Effects(dtData => new LoseCreditsEffect(PlayerSide.Corporation, ((NumericDecisionResponse)dtData.DecisionResponses["DrainAmount"]).Value))
                .Instruction()
                .Effects(dtData => new GainCreditsEffect(PlayerSide.Runner, ((NumericDecisionResponse)dtData.DecisionResponses["DrainAmount"]).Value));
        }
    }
}
