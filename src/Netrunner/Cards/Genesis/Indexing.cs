/*
 * Runs R&D, and after a successful run it replaces the breach with an optional step. The runner
 * looks at the top 5 cards of R&D, orders them, and R&D is rearranged to match.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Genesis
{
    public class Indexing : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction_RunRnD();

            // The trigger listens to every successful run, so the R&D check keeps the replacement
            // from applying to runs on other servers.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(dtData => dtData.GameState.CurrentServer is RnD)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        private Ability BreachReplacementGenerator()
        {
            // RnDTop(5) is read twice: once to show the cards and once to build the order request,
            // with only the look effect in between. The response's OrderedCardIds are turned back
            // into card instances before ReorderRnDEffect applies them.
            return CreateBreachReplacementTrigger()
                .Optional()
                .Instruction().Effects(data => new LookAtCardEffect(data.GameState.RnDTop(5), PlayerSide.Runner, false))
                .Instruction().Choice(dtData => new OrderCardsRequest
                {
                    DecidingPlayer = PlayerSide.Runner,
                    CardIds = dtData.GameState.RnDTop(5).Select(ci => ci.InstanceID).ToList()
                })
                .Effects((dtData) => new ReorderRnDEffect(dtData.GameState.GetInstanceListFromIds(dtData.GetTypedDecision<OrderCardsResponse>().OrderedCardIds)));
        }
    }
}
