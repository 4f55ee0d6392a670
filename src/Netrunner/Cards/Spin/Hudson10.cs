/*
 * Ice with a bioroid break paid ability and two identical subroutines. Each creates a run-scoped
 * access restriction that caps total accesses at 1.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Hudson10 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(1);

            AddSubroutineAbility("The Runner cannot access more than 1 card during this run.").Instruction()
                .Effects(data => new StateCreationEffect(new AccessRestrictionState(_ => new List<AccessRestriction> { new AccessRestriction() { MaxTotalAccesses = 1 } }), RulesScope.Run));

            // The lambda builds a new restriction list each time it runs, so repeated firings
            // never share one AccessRestriction object.
            AddSubroutineAbility("The Runner cannot access more than 1 card during this run.").Instruction()
                .Effects(data => new StateCreationEffect(new AccessRestrictionState(_ => new List<AccessRestriction> { new AccessRestriction() { MaxTotalAccesses = 1 } }), RulesScope.Run));

        }
    }
}
