/*
 * Plain enums for the AI layer. For supplies the values collected in the ForPurposes set of the
 * hint-data interfaces, and the rest are small option sets. No member has an explicit value, so
 * each number is its position counted from zero, and default(T) is always the first member listed.
 */
namespace Netrunner.Ai
{
    /// <summary>
    /// The 30 members run from ActionReplacement = 0 to Random = 29. Inserting or reordering a
    /// member shifts every later number, which matters wherever these values are stored or compared
    /// as integers.
    /// </summary>
    public enum ActionPriorityLabel
    {
        ActionReplacement,
        AutoPass,
        QueuedAction,
        AutoChoose,
        TriggerHint,
        Resolving,
        ShortFuture,
        RezApproachedIce,
        RezNonAmbushNonIce,
        FloodRescue,
        Activate,
        ScoreTrashKill,
        RareOpportunity,
        Purge,
        Advance,
        InstallFastAdvance,
        InstallHVTOutOfDanger,
        InstallAsset,
        InstallAffordableIce,
        InstallNotAffordableIce,
        InstallUpgrade,
        InstallHVTIntoScoringServer,
        InstallIceNewServer,
        UrgentEconomy,
        NormalEconomy,
        NonPriorityPlay,
        NonPriorityInstall,
        Fallback,
        General,
        Random,
    }

    /// <summary>
    /// default(Drawback) is None, since None is value 0.
    /// </summary>
    public enum Drawback
    {
        None,
        Discard,
    }

    /// <summary>
    /// The 69 members run from CreditEconomyAction = 0 to Credits = 68. Both, Runner, Corporation
    /// and Credits sit at the end with values 65 to 68. Adding a member before them changes their
    /// numbers.
    /// </summary>
    public enum For
    {
        CreditEconomyAction,
        CreditEconomyValue,
        SelectTrigger,
        ResolvingAbilityAction,
        Exclude,
        CardsChoice,
        CardTypeChoice,
        CardEconomy,
        CardFilter,
        ServerChoice,
        SimpleChoice,
        DefensiveValue,
        DefensiveAction,
        CardsOnDemand,
        BreakSubs,
        ResolveSubs,
        AdvancementLimit,
        WorthKeeping,
        AdditionalRunAccess,
        AdditionalRunRequirement,
        RunAssistance,
        AdditionalRunPotential,
        InitialHostedCredits,
        CompatibleIcebreaker,
        MemoryUnits,
        CanGainStrength,
        LimitedStrength,
        ActionReplacement,
        IcebreakerTutor,
        ObsoleteInstalled,
        MaxHandSize,
        FastAdvanceNow,
        FastAdvanceLater,
        DamageOperation,
        TagPunishment,
        ReasonNotToTrashOnAccess,
        ActivateToTrashOnAccess,
        TagOperation,
        OverAdvance,
        WinCondition,
        ScoringUpgrade,
        AbilityUseValue,
        ActivationIsRunSuccess,
        TrashEffectIsRunSuccess,
        OverrideBFSResponseSession,
        ReasonToDiscardEOT,
        ReasonToTrash,
        ReasonToForfeit,
        RemoveTags,
        NumericChoice,
        BackdoorFromArchives,
        ModifyMaxTags,
        ModifyMaxOverDraw,
        ModifyBasicDraw,
        ModifyRunBudget,
        ModifyRequiredExtraCreditsAtBreach,
        ModifyRequiredExtraCardsAtBreach,
        ModifyEffectiveFreeMemory,
        FloodRescue,
        RareOpportunityAction,
        ModifyCreditSourcePriority,
        RequiresStealthCredits,
        MoveRezzedUpgrade,
        OrderCards,
        ModifyIceProtectionValue,
        Both,
        Runner,
        Corporation,
        Credits,
    }

    /// <summary>
    /// default(Null) is Include, so an unset field of this type means include rather than exclude.
    /// </summary>
    public enum Null
    {
        Include,
        Exclude,
    }

    public enum Timing
    {
        StartOfTurn,
        ClickAbility,
        PlayEventOrOp,
        Rez,
        Installed,
        InHand,
        PreTurn,
    }

    public enum TopOrBottom
    {
        Top,
        Bottom,
    }

    /// <summary>
    /// default(Uses) is Infinite, because it holds value 0.
    /// </summary>
    public enum Uses
    {
        Infinite,
        One,
        HostedCredits,
    }

    /// <summary>
    /// default(ZoneRestriction) is Unrestricted.
    /// </summary>
    public enum ZoneRestriction
    {
        Unrestricted,
        OnlyUpgrades,
        OnlyIce,
        UpgradesOneAssetOrAgenda,
    }
}
