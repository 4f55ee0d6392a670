/*
 * On a successful run, draws a card only if turn history reports no successful run yet; at an
 * unsuccessful run's end, gives one tag under the matching check.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class JohnMasanori : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => !data.GameState.TurnHistory.SuccessfulRun()).Instruction().Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1));
            AddTriggeredAbility(EventTrigger.OnUnsuccessfulRunEnded).TriggerCondition(data => !data.GameState.TurnHistory.UnsuccessfulRun()).Instruction().Effects(data => new TagsEffect(1));
        }
    }
}
