/*
 * Adds a paid ability whose cost removes one tag and can be paid only while Tags is above zero;
 * the ability's instruction ends the run.
 */
using Netrunner.Engine;
using System.Collections.Generic;

namespace Netrunner.Cards.Liberation
{
    public class B1001 : CardRules
    {
        public override void OnInstantiate()
        {
            Ability ab = AddPaidAbility(new Costs
            {
                EffectCosts = new List<Costs.EffectCost>
                {
                    new Costs.EffectCost { CanBePaidFunc = (data) => data.GameState.Tags > 0, EffectsFunc = (data, cards) => new List<RulesEffect> { new RemoveTagEffect(1) } }
                }
            });

            // This condition allows the ability only while the run's current server is not the
            // server this card is installed in.
            CardDefinitionUtilities.Instruction_EndTheRun(ab.AbilityCondition((data) => data.GameState.CurrentServer != data.SourceCard.Server));
        }
    }
}
