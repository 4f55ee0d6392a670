/*
 * Defines a card that loads 2 power counters on install and is trashed once they are gone. Each
 * counter can be spent in one of two ways. After a successful run on R&D, the Runner may spend one
 * to replace the breach with looking at and reordering R&D's top 4 cards. Or a paid ability
 * costing a click and a counter breaches R&D, once the turn history shows a successful R&D run.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Liberation
{
    public class Cataloguer : CardRules
    {
        public override void OnInstantiate()
        {
            // When this is installed, place 2 power counters on it.
            LoadCounters(EventTrigger.OnInstall, 2, CounterType.Power);
            
            // Spending one counter from each of the two abilities leaves none, so the card is
            // trashed after two spends in any mix.
            WhenCountersEmpty_Trash(CounterType.Power);
            
            // OPTIONAL 1 power counter, whenever you would breach R&D, do the following instead.
            CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(new []{EventTrigger.OnSuccessfulRun})
                                    .Optional()
                                    .TriggerCondition(data => data.GameState.CurrentServer is RnD ),
                                    costsFunc: data => new Costs()
                                    {
                                        PowerCounters = 1
                                    })
                                .IfPaid()
                                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);

            // 1click 1pc, after making a successful run on R&D: breach R&D.
            Ability paidAbility = AddPaidAbility(new Costs()
            {
                Clicks = 1,
                PowerCounters = 1
            });
            // Without a recorded successful R&D run this turn, the paid ability stays unavailable
            // even when the click and counter can be paid.
            paidAbility.AbilityCondition(data => data.GameState.TurnHistory.SuccessfulRnDRun());
            paidAbility.Instruction()
                .Effects(data => new BreachServerEffect(data.GameState.RnD));
        }
        
        /// <summary>
        /// Passed as a delegate, so the replacement ability is built when it is registered.
        /// RnDTop(4) is read twice: once for the cards shown and once for the ids offered for
        /// ordering. The response's ordered ids are mapped back to card instances for the reorder.
        /// </summary>
        private Ability BreachReplacementGenerator() =>
            CreateBreachReplacementTrigger()
                .Instruction()
                    .Effects(data => new LookAtCardEffect(data.GameState.RnDTop(4), PlayerSide.Runner)) // Look at them
                .Instruction() // Reorder result
                    .Choice(dtData => new OrderCardsRequest()
                    {
                        DecidingPlayer = PlayerSide.Runner,
                        CardIds = dtData.GameState.RnDTop(4).Select(ci => ci.InstanceID).ToList()
                    })
                    .Effects(dtData => new ReorderRnDEffect(dtData.GameState.GetInstanceListFromIds(dtData.GetTypedDecision<OrderCardsResponse>().OrderedCardIds)));
    }
}
