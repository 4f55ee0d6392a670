/*
 * An operation whose additional cost is removing 1 tag, and which then deals 4 meat damage.
 */
using Netrunner.Engine;
using System.Collections.Generic;


namespace Netrunner.Cards.MidnightSun;

public class EndoftheLine : CardRules
{
    public override void OnInstantiate()
    {
        AddAdditionalCost(
            "As an additional cost to play this operation, remove 1 tag.",
            SpendingType.Play,
            new Costs()
            {
                EffectCosts = new List<Costs.EffectCost>()
                {
                    new Costs.EffectCost()
                    {
                        // The cost is payable only while the tag count is above zero. Paying it
                        // runs a single RemoveTagEffect, so at zero tags the card cannot be
                        // played.
                        CanBePaidFunc = (data) => { return data.GameState.Tags > 0; },
                        EffectsFunc = (data, cards) => { return new List<RulesEffect>() { new RemoveTagEffect(1) }; }
                    }
                }
            }
        );
        CardDefinitionUtilities.Instruction_Damage(AddPlayAbility(), 4, DamageType.Meat);
    }
}
