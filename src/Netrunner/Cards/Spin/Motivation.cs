/*
 * At the start of each Runner turn, optionally shows the Runner the top card of their stack as
 * information.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class Motivation : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.Information).AssumeTrigger().Optional().Instruction().Effects(data => new LookAtCardEffect(data.GameState.StackTop(1), PlayerSide.Runner, true));
        }
    }
}
