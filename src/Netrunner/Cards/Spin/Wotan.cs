/*
 * Ice with four subroutines that each end the run unless the Runner pays a different price: 2
 * clicks, 3 credits, trashing one installed program, or taking 1 core damage.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Wotan : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instructions_NestedNegateCost_Effect(AddSubroutineAbility().Description("End the run unless the runner spends clicks, click."), PlayerSide.Runner, _ => new Costs { Clicks = 2 }, data => new EndTheRunEffect());

            CardDefinitionUtilities.Instructions_NestedNegateCreditCost_Effect(AddSubroutineAbility().Description("End the run unless the runner pays 3{credit}."), PlayerSide.Runner, 3, (data) => new EndTheRunEffect());

            // The trash cost offers only cards in the rig that pass IsProgram, and they are
            // gathered when the cost is evaluated.
            CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Instruction_NestedEffectCost(AddSubroutineAbility().Description("End the run unless the runner trashes 1 installed program."), PlayerSide.Runner,
                Costs.EffectCost.Trash(1, (gameState) => gameState.Rig.FindAll(c => c.IsProgram), "Trash 1 installed program")).IfNotPaid());

            // CanBePaidFunc returns true unconditionally, so this cost can always be paid.
            // WithRunnerResponsible marks the Runner as responsible for the resulting damage.
            CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Instruction_NestedEffectCost(AddSubroutineAbility().Description("End the run unless the runner takes 1 core damage."), PlayerSide.Runner, new Costs.EffectCost
            {
                CanBePaidFunc = data => true,
                EffectsFunc = (data, cards) => new List<RulesEffect> { new DamageEffect(1, DamageType.Core).WithRunnerResponsible() }
            }).IfNotPaid());
        }
    }
}
