/*
 * Gives a once-per-turn click ability that starts a run on Archives. A linked optional trigger
 * fires when that run approaches Archives. If the Runner pays 1 credit, spendable only from
 * stealth cards, the run can be redirected to HQ or R&D.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class Baker : CardRules
    {
        public override void OnInstantiate()
        {
            // The linked trigger's condition requires the run's current target to be Archives, so
            // once the target has been changed to HQ or R&D the condition no longer holds.
            AddPaidAbility(Costs.ONE_CLICK)
                .OncePerTurn().Instruction_RunArchives()
                .LinkedTriggeredAbility(EventTrigger.OnServerApproached)
                .Optional()
                .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget is Archives)
                .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth))
                .Instruction_NestedCost(PlayerSide.Runner, data => Costs.FromCredits(1))
                .IfPaid()
                .Instruction()
                .Options()
                .Option("HQ")
                .Instruction()
                .Effects(data => new ChangeRunTargetEffect(data.GameState.HQ))
                .Option("R&D")
                .Instruction()
                .Effects(data => new ChangeRunTargetEffect(data.GameState.RnD));
        }
    }
}
