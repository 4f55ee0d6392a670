/*
 * Gathers one virus counter on itself when installed and at each Runner turn start, then lets the
 * Runner cash the counters in for credits.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6142
    public class Fermenter : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnInstall, EventTrigger.OnRunnerTurnBegin)
            .AutoTrigger(AutoTriggerStep.AccumulateCreditsAndCounters)
            .Instruction().Effects(data => new MoveCounterEffect(1, CounterType.Virus, null, data.SourceCard));
            var b = AddPaidAbility(new Costs() { Clicks = 1, TrashThis = true }).Description("Gain 2{credit} for each hosted virus counter.").Instruction();
            // For example, 3 hosted counters give 2 * 3 = 6 credits, and zero counters give 0.
            b.Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2 * data.SourceCard.VirusCounters));
        }
    }
}
