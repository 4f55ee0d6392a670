/*
 * Can be trashed to break AP subroutines, or trashed as an interrupt to prevent net damage.
 */
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
    public class DeusX : CardRules
    {
	    public override void OnInstantiate()
	    {
            StandardIcebreakingAbility(Costs.TRASH, 0, Subtype.AP);
            AddPaidInterruptAbility(Costs.TRASH)
                .RelevanceCondition(IsRelevant)
                .Instruction()
                .Effects(_ => new PreventDamageEffect(new[] { DamageType.Net }));

            // The interrupt is offered only when a pending net damage effect is preventable and
            // would deal more than 0 damage.
            bool IsRelevant(AbilityInvocationData data, System.Collections.Generic.List<RulesEffect> effects) => 
                effects.Any(e => e is DamageEffect { mIsPreventable: true, mType: DamageType.Net, ActualAmount: > 0});
	    }
	}
}
