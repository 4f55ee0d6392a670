/*
 * Runs any server; on a successful run, the Runner picks one heap card and it moves to the grip.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class KatorgaBreakout : CardRules
	{
		public override void OnInstantiate()
		{
			CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility());
			AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Instruction().Targets_RunnerPicksOneOf(data => data.GameState.Heap).Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip, false));
		}
	}
}
