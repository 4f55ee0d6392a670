/*
 * Offers installing a grip program or hardware at 3 credits less, or passing. If something was
 * installed, the Runner may take "Charge up", which is enabled only when that card already has
 * power counters and applies a one-power-counter move to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun
{
	public class RiggingUp : CardRules
	{
		public override void OnInstantiate()
		{
			// Both gotos jump to "end" when nothing was installed or "Decline" (index 1) is
			// picked; the empty label continues, and Single() needs exactly one install record.
			AddPlayAbility().Instruction().ResolutionTimeActions(RiggingUpRTA).Goto(data => data.ResolutionHistory.Any<InstallRecord>() ? "" : "end").Instruction().Choice(data => new SelectSimpleOptionRequest { DecidingPlayer = PlayerSide.Runner, Minimum = 1, Maximum = 1, Options = new List<string> { "Charge up", "Decline" }, EnabledOptions = new List<bool> { data.ResolutionHistory.OfType<InstallRecord>().Single().InstalledCard.PowerCounters > 0, true } }).Goto(data => data.GetSimpleOptionChoice() == 1 ? "end" : "").Instruction().Effects(data => new MoveCounterEffect(1, CounterType.Power, null, data.ResolutionHistory.OfType<InstallRecord>().Single().InstalledCard));

			AvailableAction[] RiggingUpRTA(AbilityInvocationData data)
			{
				// E.g. a program costing 5 would be offered at 2.
				return data.GameState.GetGripForPlayOrInstall().Where(ci => ci.IsProgramOrHardware).Select(ci => new AvailableAction { Type = PlayerActionType.InstallRunner, Card1 = ci, CreditCostModifier = -3 }).Append(new AvailableAction { Type = PlayerActionType.PassPriority }).ToArray();
			}
		}
	}
}
