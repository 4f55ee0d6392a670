/*
 * Gains strength equal to its own virus counters, because the modifier applies only when the
 * modified card is this card. At the start of each Runner turn, an optional ability may pay 1
 * credit to add one virus counter to it.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Genesis
{
    public class Darwin : CardRules
    {
	    public override void OnInstantiate()
	    {
            StandardIcebreakingAbility(2, 1);
            AddStaticAbility(card => new ModifyCardStrengthState(data => (data.CardSource == data.CardToModify) ? data.CardSource.VirusCounters : 0));
            CardDefinitionUtilities.Instructions_NestedCostCredits_Effect(AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Optional(), 1, data => new MoveCounterEffect(1, CounterType.Virus, null, data.SourceCard));
	    }
	}
}
