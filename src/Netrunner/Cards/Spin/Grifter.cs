/*
 * At the end of the Runner's turn, the Runner gains 1 credit if turn history shows a successful
 * run; otherwise this card is trashed.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class Grifter : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunnerTurnEnd).Instruction().Effects(data => data.GameState.TurnHistory.SuccessfulRun() ? new RulesEffect[] { new GainCreditsEffect(PlayerSide.Runner, 1) } : new RulesEffect[] { new TrashEffect(data.SourceCard) });
        }
    }
}
