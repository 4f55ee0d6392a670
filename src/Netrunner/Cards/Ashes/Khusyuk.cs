/*
 * The play ability runs R&D. On a successful R&D run, it registers a breach replacement. In that
 * replacement the runner names a number from 0 to 50, and the top R&D cards are revealed, one for
 * each installed rig card with that cost, six at most. The runner then accesses one revealed card,
 * and R&D is shuffled afterward.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Khusyuk : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunRnD(AddPlayAbility());
            AddTriggeredAbility(new[]{EventTrigger.OnSuccessfulRun}).TriggerCondition(dtData => dtData.GameState.CurrentServer is RnD).Instruction_RegisterBreachReplacement(BreachReplacementGenerator);

        }

        private Ability BreachReplacementGenerator() {
            var rnDChoice = CardDefinitionUtilities.Targets_RunnerPicksOneOf(CreateBreachReplacementTrigger().Instruction().Choice("CostTarget", data => new NumericDecisionRequest()
            {
                Minimum = 0,
                Maximum = 50,
                DecidingPlayer = PlayerSide.Runner
            }).Effects( data =>
            {
                var choice = (data.DecisionResponses["CostTarget"] as NumericDecisionResponse).Value;
                // Example: naming 2 with three rig cards costing 2 reveals the top 3. With eight
                // such cards, only 6 are revealed.
                var cardCount = Math.Min(data.GameState.Rig.Count(c => c.Info.Cost == choice), 6);
                return new RevealEffect(PlayerSide.Runner, data.GameState.RnDTop(cardCount));
            } ).Instruction(), data =>
            {
                var choice = (data.DecisionResponses["CostTarget"] as NumericDecisionResponse).Value;
                // Repeats the count from the reveal step, so the runner picks from exactly the
                // cards that were revealed; both formulas must stay in step.
                var cardCount = Math.Min(data.GameState.Rig.Count(c => c.Info.Cost == choice), 6);
                return data.GameState.RnDTop(cardCount);
            }).Effects(data => new BeginAccessEffect(data.GetTarget())).Instruction().Effects(data => new ShuffleEffect(CardInstanceZoneType.RnD));
            return rnDChoice;
        }
    }
}
