/*
 * Gives the runner one credit at the start of each runner turn, at the automatic credit-gain step.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Rezeki : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.GainCredits).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 1));
        }
    }
}
