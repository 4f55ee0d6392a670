/*
 * Defines one card's rules: +2 memory and 3 power counters on install. It gains 1 more counter on
 * a successful run while TurnHistory reports none yet. It spends 2 counters to break up to 2
 * subroutines.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Endurance : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(2));

            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnInstall),
                CounterType.Power, 3);

            // Gains a counter only when TurnHistory.SuccessfulRun() is false, which limits the
            // gain to once per turn.
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition((data)=>!data.GameState.TurnHistory.SuccessfulRun()).Instruction(),
                CounterType.Power,
                1);

            // The cost is paid only in power counters, no credits, so each use of the break uses 2
            // counters.
            var ability = AddPaidAbility(new Costs() { PowerCounters = 2 })
                .Description("Break up to 2 subroutines.").Tag(AbilityTag.Icebreaking);
            CardDefinitionUtilities.IcebreakingInstruction(
                CardDefinitionUtilities.IcebreakingConditions(ability), 2)
                .AutoBreak(2);
        }
    }

}
