/*
 * Interrupt window holding pending trigger activations and the priority player. PostConvert remaps
 * its execution context and triggers.
 */
using System.Collections.Generic;

namespace Netrunner.Engine
{
	internal class InterruptWindow : RulesStateMachine
	{
		public List<AbilityActivation> PendingTriggers;
		public PlayerSide PriorityPlayer;

		public override string ToString()
		{
			// PendingTriggers must be set before this runs, since its Count is read.
			return string.Format("Interrupt Window ({0} triggers) -- Priority: {1}", PendingTriggers.Count, PriorityPlayer);
		}

		public ExecutionContext ExecutionContext;

		protected override void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
			(converted as InterruptWindow).ExecutionContext = context.GetRulesStateMachine<ExecutionContext>(ExecutionContext);
			(converted as InterruptWindow).PendingTriggers = context.GetAbilityActivationList(PendingTriggers);
		}
	}
}
