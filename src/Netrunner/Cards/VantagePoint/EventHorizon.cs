/*
 * Defines an ice card with a paid ability that costs trashing the card, ends the run and is
 * limited to runs on this server. It also adds two subroutines, each with a nested 3-credit Runner
 * cost; trashing a program or ending the run is placed on the IfNotPaid branch.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class EventHorizon : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.OnlyDuringRunOnThisServer(AddPaidAbility(Costs.TRASH)
                .Description("End the run. Use this ability only during a run on this server.")
                .Instruction().Effects(data => new EndTheRunEffect()));

            CardDefinitionUtilities.Instruction_TargetAndTrashOneProgram(
                CardDefinitionUtilities.Instruction_NestedCreditCost
                (AddSubroutineAbility("Trash 1 installed program unless the Runner pays 3{credit}."), PlayerSide.Runner, 3).IfNotPaid());

            CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Instruction_NestedCreditCost(AddSubroutineAbility("End the run unless the Runner pays 3{credit}."), PlayerSide.Runner, 3).IfNotPaid());
        }
    }
}
