/*
 * Gives the Runner 2 credits on a successful run targeting HQ, but only while
 * TurnHistory.SuccessfulHQRun() is false. The result depends on what history holds when the
 * trigger is checked.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class GabrielSantiagoConsummateProfessional : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget is HQ && !data.GameState.TurnHistory.SuccessfulHQRun())
                .Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2));
        }
    }
}
