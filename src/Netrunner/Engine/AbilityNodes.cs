using System;
using System.Collections.Generic;
using Netrunner.Protocol;

namespace Netrunner.Engine
{
    /// <summary>
    /// One choosable branch of an option or mode selection, with the instructions it resolves
    /// </summary>
    public class SelectionOption
    {
        public string Text;
        public List<InstructionDefinition> Instructions = new List<InstructionDefinition>();
    }

    /// <summary>
    /// The choosing player picks exactly one of the options, whose instructions then resolve
    /// </summary>
    public class OptionSelectionNode
    {
        public PlayerSide ChoosingPlayer;
        public List<SelectionOption> Options = new List<SelectionOption>();

        /// <summary>
        /// Adds an option with an empty instruction list. Its instructions are filled in afterwards
        /// through Options.
        /// </summary>
        public void Add(string optionText)
        {
            Options.Add(new SelectionOption() { Text = optionText });
        }
    }

    /// <summary>
    /// The choosing player picks modes one at a time, each at most once, as many times as SelectionCountFunc gives
    /// </summary>
    public class ModeSelectionNode
    {
        public PlayerSide ChoosingPlayer;
        public List<SelectionOption> Modes = new List<SelectionOption>();
        public Func<AbilityInvocationData, int> SelectionCountFunc;

        /// <summary>
        /// Adds a mode with an empty instruction list. Its instructions are filled in afterwards
        /// through Modes.
        /// </summary>
        public void Add(string modeText)
        {
            Modes.Add(new SelectionOption() { Text = modeText });
        }
    }

    /// <summary>
    /// Resolves the instructions CountFunc times
    /// </summary>
    public class ForLoopNode
    {
        /// <summary>
        /// The count is worked out from the invocation data rather than fixed when the node is
        /// built.
        /// </summary>
        public Func<AbilityInvocationData, int> CountFunc;
        public List<InstructionDefinition> Instructions = new List<InstructionDefinition>();
    }

    /// <summary>
    /// Resolves the instructions once for each card of the collection, with the card as the invocation's LoopCard
    /// </summary>
    public class ForeachLoopNode
    {
        /// <summary>
        /// The collection is produced from the invocation data, so the same node can loop over
        /// different cards each time it resolves.
        /// </summary>
        public Func<AbilityInvocationData, List<CardInstance>> CollectionFunc;
        public List<InstructionDefinition> Instructions = new List<InstructionDefinition>();
    }

    /// <summary>
    /// A cost asked for during resolution ("you may pay X to ..."), followed by the instructions for either outcome
    /// </summary>
    public class NestedCostNode
    {
        /// <summary>
        /// The cost is produced from the invocation data, so its amount can depend on the state at
        /// resolution.
        /// </summary>
        public Func<AbilityInvocationData, NestedCost> NestedCostGenerator;
        public bool IsMandatory = false;
        public List<InstructionDefinition> IfPaidInstructions;
        public List<InstructionDefinition> IfNotPaidInstructions;
    }

    public class NestedCost
    {
        /// <summary>
        /// The paying player picks one of these to pay, or declines
        /// </summary>
        public Costs[] CostOptions;
        public PlayerSide Side;
        /// <summary>
        /// Unless set otherwise, the nested cost is paid as a Use.
        /// </summary>
        public SpendingType SpendingType = SpendingType.Use;
    }

    public class ResolutionTimeChoice
    {
        public string ChoiceName;
        /// <summary>
        /// The decision request is built from the invocation data when the choice is made.
        /// NotificationFunc gives its text the same way.
        /// </summary>
        public Func<AbilityInvocationData, DecisionRequest> ChoiceFunc;
        public Func<AbilityInvocationData, string> NotificationFunc;
    }

    public class TargetDefinition
    {
        public List<CardInstance> ValidTargets;
        /// <summary>
        /// Min and Max bound how many targets are chosen. With AllowDuplicates, the same card may
        /// count more than once.
        /// </summary>
        public int Min;
        public int Max;

        /// <summary>
        /// None means the controller of the ability chooses
        /// </summary>
        public PlayerSide ChoosingPlayer = PlayerSide.None;
        public bool AllowDuplicates = false;

        /// <summary>
        /// The instruction still has valid targets when fewer than Min are available
        /// </summary>
        public bool AllowPartialList = false;
        public int GroupIndex = 0;
    }
}
