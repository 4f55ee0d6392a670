/*
 * Gives the Corp 1 credit during a run for each of two Runner credit events. One is credits the
 * Runner loses to an ability controlled by the Corp. The other is credits the Runner spends on a
 * Corporation-side card.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Markone
{
    public class GameNETWhereDreamsareReal : CardRules
    {

        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnCreditsLost)
            .TriggerCondition(data => data.GameState.RunState != RunState.None)
            .TriggerCondition(data => data.TriggerParameters.EffectSource?.AbilitySource?.Controller == PlayerSide.Corporation)
            .TriggerCondition(data => data.TriggerParameters.Player == PlayerSide.Runner)
            .Instruction()
            .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1));

            AddTriggeredAbility(EventTrigger.OnCreditsSpent)
            .TriggerCondition(data => data.GameState.RunState != RunState.None)
            .TriggerCondition(data => data.TriggerParameters.SubjectCard?.Info.Side == PlayerSide.Corporation)
            .TriggerCondition(data => data.TriggerParameters.Player == PlayerSide.Runner)
            .Instruction()
            .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 1));
        }
    }

}
