/*
 * Click ability that runs Archives and links a successful-run trigger. When the run succeeds while
 * still targeting Archives, the trigger changes the run's target to HQ.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class SneakdoorBeta : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Run Archives. If that run would be declared successful, change the attacked server to HQ for the remainder of that run.")
                .Instruction_RunArchives()
                .LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .TriggerCondition((data => data.TriggerParameters.SubjectRun.CurrentTarget is Archives))
                .Instruction()
                .Effects(data => new ChangeRunTargetEffect(data.GameState.HQ));
        }

    }
}
