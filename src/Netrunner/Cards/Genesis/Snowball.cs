/*
 * A barrier breaker with an encounter-scoped pump ability. Each subroutine broken by its own
 * ability adds another 1 strength that lasts for the rest of the run.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
    public class Snowball : CardRules
    {
	    public override void OnInstantiate()
	    {
            StandardIcebreakingAbility(1, 1, Subtype.Barrier);
            StandardPumpAbility(1, 1, RulesScope.Encounter);
            // The ability's source card is compared with this card, so subroutines broken by other
            // breakers don't count.
            AddTriggeredAbility(EventTrigger.OnSubroutineBroken)
                .AbilityCondition(data => data.TriggerParameters.EffectSource.AbilitySource.Data.SourceCard == data.SourceCard)
                .Instruction()
                .Effects(data => StateCreationEffect.CreateStrengthMod(RulesScope.Run, 1, data.SourceCard));
	    }
    }
}
