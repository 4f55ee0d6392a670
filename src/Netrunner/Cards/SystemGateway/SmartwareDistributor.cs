/*
 * A resource whose one-click ability places 3 credits on itself. At each Runner turn start, during
 * the GainCredits auto-trigger step, it moves 1 of those credits to the Runner.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6131
    public class SmartwareDistributor : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.ONE_CLICK).Description("Place 3{credit} on this resource.")
            .Instruction().Effects(data => new PlaceCreditsOnCardEffect(3, data.SourceCard));

            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.GainCredits)
            .Instruction().Effects(data => new TakeCreditsFromCardEffect(PlayerSide.Runner, 1, data.SourceCard));
        }
    }
}
