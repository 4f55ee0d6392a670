/*
 * Must be hosted on ice. It gains a virus counter on install and at each Runner turn start, and at
 * 3 or more counters it derezzes its host.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6147
    public class Tranquilizer : CardRules
    {
        public override bool CanBeInstalledToHost(CardInstance target)
        {
            return target.Info.Type == CardType.ICE;
        }

        public override void OnInstantiate()
        {
            RequiresHost = true;
            // The counter is added first, so the third counter derezzes the host within the same
            // trigger.
            AddTriggeredAbility(EventTrigger.OnInstall, EventTrigger.OnRunnerTurnBegin).Instruction().Effects(data => new MoveCounterEffect(1, CounterType.Virus, null, data.SourceCard))
            .Instruction().InstructionCondition(data => data.SourceCard.VirusCounters >= 3).Effects(data => new DerezEffect(data.SourceCard.HostParent));
        }
    }
}
