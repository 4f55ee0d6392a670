/*
 * Places 3 power counters on the card at install, and adds an icebreaking ability that spends one
 * counter per use.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class D4v1d : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnInstall)
                .Instruction_PlaceCountersOnThis(CounterType.Power, 3);

            // The condition uses the encountered ice's final strength after modifiers, so the
            // ability is offered at strength 5 but not at 4.
            AddPaidAbility(Costs.ONE_POWER_COUNTER)
                .Description("Break ice subroutine on a piece of ice that has a strength of 5 or greater.")
                .Tag(AbilityTag.Icebreaking)
                .IcebreakingConditions()
                .Interface()
                .IcebreakingInstruction()
                .AbilityCondition(data => data.GameState.EncounteredIce.GetFinalStrength() >= 5);
        }
    }
}
