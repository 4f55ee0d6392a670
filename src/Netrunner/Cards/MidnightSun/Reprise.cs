/*
 * Playable only after an agenda was stolen this turn. The Runner moves one installed Corp card to
 * HQ, then chooses between a run and declining.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class Reprise : CardRules
	{
		public override void OnInstantiate()
		{
			AddPlayCondition(data => data.GameState.TurnHistory.Any<AgendaStolenRecord>());
			// The run hangs off "Make a run", so "Decline" leads to an empty instruction.
			CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility().Instruction().Targets_RunnerPicksOneOf(data => data.GameState.GetInstalledCorpCards()).Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.HQ, false)).Instruction().Options().Option("Make a run")).Option("Decline").Instruction();
		}
	}
}
