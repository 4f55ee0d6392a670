/*
 * Runs any server and adds a power counter to this card each time a subroutine resolves. When the
 * run ends it draws one card per counter and gains 3 credits, e.g. 2 counters draws 2.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class RaindropsCutStone : CardRules
	{
		public override void OnInstantiate()
		{
			CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility());
			AddTriggeredAbility(EventTrigger.OnSubroutineResolved).Instruction().Instruction_PlaceCountersOnThis(CounterType.Power, 1);
			AddTriggeredAbility(EventTrigger.OnRunEnded).Instruction().Effects(data => new RulesEffect[] { new DrawCardsEffect(PlayerSide.Runner, data.SourceCard.PowerCounters), new GainCreditsEffect(PlayerSide.Runner, 3) });
		}
	}
}
