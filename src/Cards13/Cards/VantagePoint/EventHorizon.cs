using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class EventHorizon : CardRules
    {
        public override void OnInstantiate()
        {
            OnlyDuringRunOnThisServer(AddPaidAbility(Costs.TRASH)
                .Description("End the run. Use this ability only during a run on this server.")
                .Instruction().Effects(data => new EndTheRunEffect()));

            Instruction_TargetAndTrashOneProgram(
                Instruction_NestedCreditCost
                (AddSubroutineAbility("Trash 1 installed program unless the Runner pays 3{credit}."), PlayerSide.Runner, 3).IfNotPaid());

            Instruction_EndTheRun(Instruction_NestedCreditCost(AddSubroutineAbility("End the run unless the Runner pays 3{credit}."), PlayerSide.Runner, 3).IfNotPaid());
        }
    }
}
