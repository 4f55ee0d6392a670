/*
 * Code gate breaker with a standard break ability and an encounter-scoped pump, plus a trash
 * ability that bypasses the code gate being encountered.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.TerminalDirective
{
    public class Abagnale : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.CodeGate);
            StandardPumpAbility(2, 2, RulesScope.Encounter);

            AddPaidAbility(Costs.TRASH)
                .Description("Bypass the code gate you are encountering.")
                .AbilityCondition(data => data.GameState.EncounteredIce != null && data.GameState.EncounteredIce.GetFinalSubtypes().Contains(Subtype.CodeGate))
                .Instruction()
                .Effects(data => new BypassEffect());
        }
	}

}
