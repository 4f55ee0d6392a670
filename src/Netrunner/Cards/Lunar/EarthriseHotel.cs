/*
 * Loads power counters on install and trashes the card once they run out. At the start of each
 * Runner turn, one counter is spent and the Runner draws two cards.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.Lunar
{
    public class EarthriseHotel : CardRules
    {
        public override void OnInstantiate()
        {
            // Removing one counter per Runner turn takes the 3 counters to zero on the third turn
            // start, when WhenCountersEmpty_Trash applies.
            LoadCounters(EventTrigger.OnInstall, 3, CounterType.Power);
            WhenCountersEmpty_Trash(CounterType.Power);

            // At the start of each Runner turn, remove 1 power counter and draw 2 cards.
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
                .AutoTrigger(AutoTriggerStep.Information)
                .Instruction()
                .Effects(data => new RulesEffect[]
                {
                    new MoveCounterEffect(1, CounterType.Power, data.SourceCard, null),
                    new DrawCardsEffect(PlayerSide.Runner, 2)
                });
        }
    }
}
