/*
 * Plays as an event that marks a server, gives the Runner 4 credits, then offers a run on the
 * marked server or a pass at resolution time.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class CarpeDiem : CardRules
	{
		public override void OnInstantiate()
		{
			AddPlayAbility().Instruction().Effects(data => new IdentifyMarkEffect()).Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 4)).Instruction().ResolutionTimeActions(data => new AvailableAction[] { new AvailableAction { Server = data.GameState.MarkedServer, Type = PlayerActionType.Run }, new AvailableAction { Type = PlayerActionType.PassPriority } });
		}
	}
}
