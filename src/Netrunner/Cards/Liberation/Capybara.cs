/*
 * Defines a card with an optional trigger on each ice bypass. If the Runner pays by removing this
 * card from the game, the bypassed ice is derezzed.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Liberation
{
    public class Capybara : CardRules
    {
        public override void OnInstantiate()
        {
            // The derez target is the trigger's subject card, which is the bypassed ice.
            CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(new []{EventTrigger.OnIceBypassed})
                                    .Optional(),
                                    costsFunc: data => Costs.REMOVE_THIS_FROM_GAME)
                                .IfPaid()
                                .Instruction()
                                .Effects(data => new DerezEffect(data.TriggerParameters.SubjectCard));
        }
    }
}
