/*
 * Installs only on a central server. Gets a power counter when another agenda is scored or stolen,
 * but only while TurnHistory has no scored or stolen record. One counter ends a run against any
 * other server.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class TheRedRoom : CardRules
    {
        public override bool CanInstall(Server target)
        {
            return target is CentralServer;
        }

        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(new[] { EventTrigger.OnOtherScored, EventTrigger.OnOtherStolen })
                .TriggerCondition(data => data.GameState.TurnHistory.None<AgendaScoredRecord>() && data.GameState.TurnHistory.None<AgendaStolenRecord>()), CounterType.Power, 1);

            Ability activatedAbility = AddPaidAbility(Costs.ONE_POWER_COUNTER).Description("End the run. Use this ability only during a run against another server.");

            CardDefinitionUtilities.Instruction_EndTheRun(activatedAbility.AbilityCondition(data => data.GameState.RunState != RunState.None && data.GameState.CurrentServer != data.SourceCard.Server));
        }
    }
}
