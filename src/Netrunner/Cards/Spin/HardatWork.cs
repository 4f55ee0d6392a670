/*
 * At the start of the Runner's turn, one instruction both removes one of the Runner's clicks and
 * gains them two credits.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class HardatWork : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.GainCredits).Instruction().Effects(data => new RulesEffect[] { new LoseClicksEffect(PlayerSide.Runner, 1), new GainCreditsEffect(PlayerSide.Runner, 2) });
        }
    }
}
