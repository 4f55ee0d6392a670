/*
 * Registers one paid ability that trashes a targeted program and can be used only during a run on
 * this card's server.
 */
using Netrunner.Engine;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Netrunner.Cards.DataAndDestiny
{
    public class KeeganLane : CardRules
    {
        public override void OnInstantiate()
        {
            // The helpers wrap the paid ability, first adding the run-on-this-server restriction
            // and then the program-targeting trash instruction. Its cost combines trashing this
            // card with removing 1 tag.
            CardDefinitionUtilities
                .Instruction_TargetAndTrashOneProgram(CardDefinitionUtilities.OnlyDuringRunOnThisServer(
                    AddPaidAbility(new Costs
                    {
                        TrashThis = true,
                        EffectCosts = new List<Costs.EffectCost>
                        {
                            new Costs.EffectCost
                            {
                                // This part of the cost can be paid only while the Runner has at
                                // least one tag. With 0 tags the whole cost is unpayable.
                                CanBePaidFunc = data => data.GameState.Tags > 0,
                                EffectsFunc = (data, cards) => new List<RulesEffect>{ new RemoveTagEffect(1) }
                            }
                        }
                    }).Description("Trash 1 program. Use this ability only during a run on this server.")));
        }
    }
}
