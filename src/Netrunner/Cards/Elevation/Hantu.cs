/*
 * Places 2 virus counters on this card when it is installed and adds the standard Sentry
 * icebreaking ability with arguments 1 and 1. Spending one virus counter gives +2 strength for the
 * current encounter.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation
{
    public class Hantu : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(new[] { EventTrigger.OnInstall }), CounterType.Virus, 2);
            StandardIcebreakingAbility(1, 1, Subtype.Sentry);
            AddPaidAbility(new Costs { VirusCounters = 1 })
                .Description("+2 strength.").Instruction()
                .Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, 2, data.SourceCard));
        }
    }
}
