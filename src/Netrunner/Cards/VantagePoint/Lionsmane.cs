/*
 * Defines an ice with three subroutines that each do 2 net damage: the first always, the second
 * unless the Runner pays 3 credits, and the third unless the Runner jacks out.
 */
using System.Collections.Generic;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
    public class Lionsmane : CardRules
    {
        public override void OnInstantiate()
        {
            Subroutine_Damage(2, DamageType.Net);

            CardDefinitionUtilities.Instruction_Damage(
                CardDefinitionUtilities.Instruction_NestedCreditCost(
                    AddSubroutineAbility("Do 2 net damage unless the Runner pays 3{credit}."), PlayerSide.Runner, 3).IfNotPaid(),
                    
                    2, DamageType.Net);


            // Jacking out is modelled as an effect cost. It counts as payable only when CanJackOut
            // holds, and paying it applies JackoutEffect. The damage sits on the IfNotPaid branch,
            // so it is done only when the Runner does not jack out.
            CardDefinitionUtilities.Instruction_Damage(
                CardDefinitionUtilities.Instruction_NestedEffectCost(
                    AddSubroutineAbility("Do 2 net damage unless the Runner jacks out."), PlayerSide.Runner, 
                    new Costs.EffectCost
                    {
                        CanBePaidFunc = ecc => ecc.GameState.CanJackOut(),
                        EffectsFunc = (ecc, cards) => new List<RulesEffect> { new JackoutEffect() }
                    }).IfNotPaid(),
                2, DamageType.Net);
        }

    }
}
