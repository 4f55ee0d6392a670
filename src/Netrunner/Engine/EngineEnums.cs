/*
 * Engine enums for ability conditions, tags and types, instruction progress and the states of
 * nested cost building and payment. All except the flags enum use implicit sequential values from
 * zero.
 */
using System;

namespace Netrunner.Engine
{
    /// <summary>
    /// As a flags enum, values combine by bitwise OR. For example, 3 carries both qualifiers, so
    /// test members with HasFlag or a bitwise AND, not equality.
    /// </summary>
    [Flags]
    public enum AbilityConditionFlags
    {
        None = 0,
        EncounteredIceQualifier = 1,
        Interface = 2,
    }

    public enum AbilityTag
    {
        Icebreaking,
        Pump,
        Basic_ShakeTag,
        Basic_TagTrash,
        Dev_Wish,
    }

    public enum AbilityType
    {
        Triggered,
        StaticTrigger,
        Paid,
        Subroutine,
        Play,
        Basic,
    }

    public enum InstructionState
    {
        Dormant,
        AwaitingTargets,
        AwaitingChoices,
        Imminent,
        AwaitingCheckpoint,
        Checkpoint,
        Resolved,
    }

    public enum NestedCostBuilderState
    {
        None,
        ConstructingIfPaid,
        ConstructingIfNotPaid,
    }

    public enum NestedCostPaymentState
    {
        WaitingForDecision,
        ChoseToPay,
        DeclinedToPay,
        Paid,
    }
}
