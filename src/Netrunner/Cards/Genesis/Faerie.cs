/*
 * A sentry breaker with an encounter-scoped pump ability. When another encounter ends and
 * TriggerCondition_BrokeSubThisEncounter holds, a trigger trashes this card.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
    public class Faerie : CardRules
    {
	    public override void OnInstantiate()
	    {
            StandardIcebreakingAbility(0, 1, Subtype.Sentry);
            StandardPumpAbility(1, 1, RulesScope.Encounter);
            CardDefinitionUtilities.TriggerCondition_BrokeSubThisEncounter(AddTriggeredAbility(EventTrigger.OnOtherEncounterEnded))
                .Instruction()
                .Effects(data => new TrashEffect(data.SourceCard));
	    }
    }
}
