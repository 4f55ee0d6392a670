using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Liberation
{
    public class Amanuensis : CardRules
    {
        public override void OnInstantiate()
        {
            // Grants 1 extra memory while installed.
            AddStaticAbility(card => new MemoryModifierState(1));
            
            // At the end of your turn, if you are tagged, place 1 power counter on this card.
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(
                AddTriggeredAbility(new [] { EventTrigger.OnRunnerTurnEnd })
                    .AbilityCondition(data => data.GameState.IsRunnerTagged()),
                CounterType.Power,
                1
            );
            
            // When your tags are removed: You may pay 1 Power Counter to draw 2 cards.
            CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(new []{EventTrigger.OnTagsRemoved})
                                    .Optional(),
                                    costsFunc: data => new Costs()
                                    {
                                        PowerCounters = 1
                                    })
                                .IfPaid()
                                .Instruction()
                                .Effects(dtData => new DrawCardsEffect(PlayerSide.Runner, 2));
        }
    }
}
