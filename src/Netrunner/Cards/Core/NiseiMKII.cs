/*
 * Gains one agenda counter on score. A paid ability spends one agenda counter to end the run
 * through the shared end-the-run helper.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class NiseiMKII : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(_ => { return new PlaceAgendaCounterEffect(1); });
            CardDefinitionUtilities.Instruction_EndTheRun(AddPaidAbility(new Costs {AgendaCounters = 1}).Description("End the run."));
        }
    }
}
