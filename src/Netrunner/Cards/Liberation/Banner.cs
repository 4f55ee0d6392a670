/*
 * Adds a 2-credit paid ability that is usable only while the ice being encountered has the Barrier
 * subtype after modifications. It creates an encounter-scoped state under which Barrier ice cannot
 * end the run.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Banner : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Interface(AddPaidAbility(Costs.FromCredits(2))
                                             .AbilityCondition(data =>
                                             {
                                                 // The null check runs first, so subtypes are never
                                                 // read when no ice is being encountered.
                                                 return data.GameState.EncounteredIce != null
                                                     && data.GameState.EncounteredIce.GetFinalSubtypes()
                                                            .Contains(Subtype.Barrier);
                                             })).Instruction()
                                    .Effects(data => new StateCreationEffect(
                                                 new CannotEndTheRunState(ice => ice.GetFinalSubtypes()
                                                                                    .Contains(Subtype.Barrier)),
                                                 rulesScope: RulesScope.Encounter));
        }
    }
}
