/*
 * On a successful run, a trace with value 4 is set up. Its effect is a run-scoped access
 * restriction of zero total accesses that lists this card as an exclusion.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Ash2X3ZB9CY : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_Trace(AddTriggeredAbility(EventTrigger.OnSuccessfulRun), 4,
                data => { return new StateCreationEffect(new AccessRestrictionState(_ => {return new() {new() {Exclusions = new() {data.SourceCard}, MaxTotalAccesses = 0}};}), RulesScope.Run); });
        }
    }
}
