/*
 * Holds the per-node state of an ability as it resolves, kept on a stack inside ExecutionContext,
 * where the last entry is the node currently running. The instruction context also records which
 * instruction is running and how far targeting has progressed, so targets can be appended to the
 * activation's target groups. Conversion copies each context with MemberwiseClone, then uses
 * PostConvert overrides to replace mutable lists with copies or with versions remapped through the
 * ConversionContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Newtonsoft.Json;
using Netrunner.Protocol;

namespace Netrunner.Engine
{
	public class AbilityNodeContext
	{
		/// <summary>
		/// The shallow clone leaves every reference field shared with the original, such as Node.
		/// Subclasses override PostConvert to give the copy its own lists where sharing would be
		/// unsafe.
		/// </summary>
		public AbilityNodeContext Convert(ConversionContext context)
		{
			AbilityNodeContext converted = (AbilityNodeContext)MemberwiseClone();
			PostConvert(converted, context);
			return converted;
		}

		protected virtual void PostConvert(AbilityNodeContext converted, ConversionContext context)
		{
		}
	}

	public class InstructionContext : AbilityNodeContext
	{
		public List<RulesEffect> ImminentEffects = new List<RulesEffect>();

		public InstructionState CurrentInstructionState;
		public int InstructionIndex = 0;
		public DecisionRequest CurrentDecision = null;
		public string CurrentDecisionName = null;
		public ResolutionTimeChoice CurrentResolutionTimeChoice = null;
		public List<ResolutionTimeChoice> RemainingResolutionTimeChoices;
		public List<AvailableAction> ResolutionTimeActions;
		public PlayerSide ResolutionTimeActionsPlayer;
		public string ResolutionTimeActionsPrompt;
		public int TargetIndex = 0;
		public int TargetGroupIndex = 0;
		public List<InstructionDefinition> Instructions;

		/// <summary>
		/// The remaining choices are copied into a new list, though the choice objects inside it
		/// are still shared. Each resolution-time action is converted individually, and the
		/// imminent effects are remapped through the context.
		/// </summary>
		protected override void PostConvert(AbilityNodeContext converted, ConversionContext context)
		{
			InstructionContext castConverted = converted as InstructionContext;
			castConverted.RemainingResolutionTimeChoices = RemainingResolutionTimeChoices?.ToList();
			castConverted.ResolutionTimeActions = ResolutionTimeActions?.Select(rta => rta.Convert(context)).ToList();
			castConverted.ImminentEffects = context.GetRulesEffectList(ImminentEffects);
		}
	}

	public class NestedCostContext : AbilityNodeContext
	{
		public NestedCostNode Node;

		public NestedCost CalculatedNestedCost;
		
		public NestedCostPaymentState State;
	}

	public class OptionSelectionContext : AbilityNodeContext
	{
		public OptionSelectionNode Node;

		public int ChoiceIndex = -1;

		public bool HasBeenProcessed = false;
	}

	public class ModeSelectionContext : AbilityNodeContext
	{
		public ModeSelectionNode Node;

		public List<int> UsedChoiceIndexes = new List<int>();

		public int NumResolutionsLeft;

		public int ChoiceIndex = -1;

		protected override void PostConvert(AbilityNodeContext converted, ConversionContext context)
		{
			(converted as ModeSelectionContext).UsedChoiceIndexes = UsedChoiceIndexes.ToList();
		}
	}

	public class ForeachLoopContext : AbilityNodeContext
	{
		public ForeachLoopNode Node;

		public List<CardInstance> CardList;

		public int NextIndex;

		protected override void PostConvert(AbilityNodeContext converted, ConversionContext context)
		{
			(converted as ForeachLoopContext).CardList = context.GetCardInstanceList(CardList);
		}
	}

	public class ForLoopContext : AbilityNodeContext
	{
		public ForLoopNode Node;

		public int NextIndex;

		public int Count;
	}

	public class ExecutionContext : RulesStateMachine
	{
		public AbilityActivation AbilityActivation;

		public List<AbilityNodeContext> ContextStack = new List<AbilityNodeContext>();

		public InstructionContext GetTopInstructionContext()
		{
			// This returns null when the stack is empty or when the top entry is not an
			// instruction context.
			return ContextStack.LastOrDefault() as InstructionContext;
		}

		public InstructionDefinition GetExecutingInstruction()
		{
			InstructionContext topInstruction = GetTopInstructionContext();
			// An index of -1 means no instruction is running, so null is returned.
			if (topInstruction != null && topInstruction.InstructionIndex != -1)
			{
				return topInstruction.Instructions[topInstruction.InstructionIndex];
			}
			return null;
		}

		public void SubmitTargetsForCurrentInstruction(List<CardInstance> targets)
		{
			// This assumes the top of the stack is an instruction context, because a null result
			// would throw on the next line.
			InstructionContext topInstruction = GetTopInstructionContext();
			int currentGroup = topInstruction.TargetGroupIndex;
			int currentTargetIndex = topInstruction.TargetIndex;
			AbilityInvocationData invocationData = AbilityActivation.Data;
			// Empty groups are added up to the current group index. For example, with group index
			// 2 and one existing group, groups 1 and 2 are added.
			while (invocationData.TargetGroups.Count <= currentGroup)
			{
				invocationData.TargetGroups.Add(new List<List<CardInstance>>());
			}
			// These should only be out of sync when we shift groups. Regardless, if we
			//   call this, our instruction targets should match up with our group counts
			Asserts.True(
				invocationData.TargetGroups[currentGroup].Count == currentTargetIndex,
				"Something got out of sync with target indices. We should always be adding them incrementally");
			// The targets are copied, so later changes to the caller's list do not affect the
			// recorded targets. For example, with TargetIndex 0 the list is stored at index 0 and
			// TargetIndex becomes 1.
			invocationData.TargetGroups[currentGroup].Add(targets.ToList());
			topInstruction.TargetIndex++;
		}

		public override string ToString()
		{
			string topContextString = ContextStack.LastOrDefault()?.ToString() ?? "empty stack";
			InstructionContext topInstruction = ContextStack.LastOrDefault() as InstructionContext;
			if (topInstruction != null)
			{
				// For an instruction on top of the stack, the description shows its state, or
				// lists its effects when that state is Imminent.
				if (topInstruction.CurrentInstructionState==InstructionState.Imminent)
				{
					topContextString = "Imminent: " + string.Join(",",topInstruction.ImminentEffects);
				}
				else
				{
					topContextString = topInstruction.CurrentInstructionState.ToString();
				}
			}
			return string.Format("Execution Context -- {0} -- {1}", AbilityActivation, topContextString);
		}

		protected override void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
			ExecutionContext ec = converted as ExecutionContext;
			ec.AbilityActivation = context.GetAbilityActivation(AbilityActivation);
			ec.ContextStack = new List<AbilityNodeContext>(ContextStack.Count);
			// Node contexts are converted in order, so the copy keeps the same top of stack.
			foreach (AbilityNodeContext nodeContext in ContextStack)
			{
				AbilityNodeContext convertedNodeContext = nodeContext.Convert(context);
				ec.ContextStack.Add(convertedNodeContext);
			}
		}
	}
}
