/*
 * Defines one card's rules: it can be installed only after a successful central run this turn and
 * starts with 1 power counter. At each Runner turn start it either gains a counter, or, once that
 * would reach 3, is trashed and does sabotage 3.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class TimeBomb : CardRules
    {
        public override void OnInstantiate()
        {
            AddInstallCondition(data => data.GameState.TurnHistory.SuccessfulCentralRun());

            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnInstall), CounterType.Power, 1);

            // The check adds 1 to the current count. For example, 1 counter gives 2, so it jumps
            // to "counter". 2 counters gives 3, so it goes to "trash_and_sabotage".
            var ability = AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Instruction()
                .Goto((data) => data.SourceCard.PowerCounters + 1 >= 3 ? "trash_and_sabotage" : "counter")
                .Instruction().Label("trash_and_sabotage");

            // The trash branch jumps to "end" so that it skips the counter instruction labeled
            // "counter" that follows it.
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(CardDefinitionUtilities.Choice_Sabotage(ability, 3)
                .Effects(data=>new RulesEffect[] 
                { 
                    new TrashEffect(data.SourceCard), 
                    CardDefinitionUtilities.Effect_Sabotage(data, 3)
                }).Goto(data=>"end"),
                CounterType.Power, 1).Label("counter");
        }
    }
}
