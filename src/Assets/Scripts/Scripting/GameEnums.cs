/// <summary>
/// Declares the shared enumerations for game states, zones, card kinds, triggers, player decisions
/// and results. No member has an explicit value or attribute, so each member's value is its
/// position counting from 0. Most of these enums start with None, which makes None the default
/// value. A few, such as AccessAction, DamageType, Faction and WaitReason, do not, so their default
/// is whatever member comes first. Some enums form parallel sets: RunPhase names the prefixes of
/// the RunState members, and PsiState and TraceState share member names.
/// </summary>
public enum AccessAction
{
    Steal,
    Trash,
    Return,
}

/// <summary>
/// A default or zero ActionProcedureState is None. The other six states number 1 to 6 in
/// declaration order, from AwaitingTrash to EventOrOpCheckpoint, so inserting a member renumbers
/// every state after it.
/// </summary>
public enum ActionProcedureState
{
    None,
    AwaitingTrash,
    AwaitingCostChoice,
    AwaitingCosts,
    CostsPaidCheckpoint,
    Resolving,
    EventOrOpCheckpoint,
}

public enum AutoTriggerStep
{
    None,
    Information,
    LoseCredits,
    GainCredits,
    AccumulateCreditsAndCounters,
    NeedCredits,
    SpendExternalCounters,
    RemoveCounters,
    TakeTags,
    RemoveTags,
    Noninteractive,
}

public enum BreachState
{
    None,
    ChooseCard,
    WhenBreachCheckpoint,
    AccessingSingleCard,
}

/// <summary>
/// Corp zones take values 1 to 5 (CorpId to CorpInstalled) and Runner zones take 6 to 10 (RunnerId
/// to Rig). The shared and special zones follow, from EventOpPlayZone at 11 to NonInstalledHosted
/// at 19.
/// </summary>
public enum CardInstanceZoneType
{
    None,
    CorpId,
    HQ,
    RnD,
    Archives,
    CorpInstalled,
    RunnerId,
    Grip,
    Stack,
    Heap,
    Rig,
    EventOpPlayZone,
    CorpScorePile,
    RunnerScorePile,
    CorpExile,
    RunnerExile,
    HostedConditionCounter,
    ColdStorage,
    SetAside,
    NonInstalledHosted,
}

public enum CardMoveType
{
    None,
    Install,
    Play,
    Steal,
    Trash,
    Draw,
    Score,
    Forfeit,
    Move,
}

/// <summary>
/// The rez pair (Unrezzed 1, Rezzed 2) and the facing pair (FaceDown 3, FaceUp 4) live in one enum,
/// so a single CardState value holds only one of these four states at a time.
/// </summary>
public enum CardState
{
    None,
    Unrezzed,
    Rezzed,
    FaceDown,
    FaceUp,
}

public enum CardType
{
    None,
    Identity,
    Operation,
    Agenda,
    ICE,
    Upgrade,
    Asset,
    Hardware,
    Resource,
    Program,
    Event,
}

public enum CounterType
{
    None,
    Virus,
    Power,
    Agenda,
    Advancement,
    BadPublicity,
}

/// <summary>
/// This enum has no None member, so default(DamageType) is Net (0).
/// </summary>
public enum DamageType
{
    Net,
    Meat,
    Core,
}

/// <summary>
/// The default is IdentityMissing (0), not a legal result. The members are numbered in order:
/// LegalDeck is 10, RotationLegalDeck is 11, MostWantedListLegalDeck is 12 and
/// DeckValidationCalledOnNonPlayer is 13.
/// </summary>
public enum DeckLegalityResult
{
    IdentityMissing,
    IllegalDeck,
    DeckUnderMinimumSize,
    CorpCardInRunnerDeck,
    RunnerCardInCorpDeck,
    OutOfFactionAgenda,
    TooManyIdentities,
    TooManyCopiesOfACard,
    OverInfluenceLimit,
    InsufficientAgendas,
    LegalDeck,
    RotationLegalDeck,
    MostWantedListLegalDeck,
    DeckValidationCalledOnNonPlayer,
}

public enum EncounterState
{
    None,
    EncounterIceTrigger,
    EncounteredIcePaidAbility,
    ResolveUnbrokenSubroutines,
}

/// <summary>
/// None (0) is the default. Every other trigger takes its declaration position, so adding a trigger
/// anywhere except the end shifts the value of every trigger after it.
/// </summary>
public enum EventTrigger
{
    None,
    OnShuffle,
    OnStartTheGame,
    OnBeforeFirstCorpTurn,
    OnCorpTurnBegin,
    OnRunnerTurnBegin,
    OnCorpTurnEnd,
    OnRunnerTurnEnd,
    OnCorpActionPhaseEnd,
    OnRunnerActionPhaseEnd,
    OnPlay,
    OnOtherPlayed,
    OnInstall,
    OnOtherInstalled,
    OnOtherCorpCardInstalled,
    OnServerCreated,
    OnScore,
    OnOtherScored,
    OnRunBegin,
    OnStolen,
    OnOtherStolen,
    OnRez,
    OnOtherRezzed,
    OnDerez,
    OnOtherDerezzed,
    OnApproached,
    OnOtherApproached,
    OnEncounter,
    OnOtherEncountered,
    OnEncounterEnd,
    OnOtherEncounterEnded,
    OnIcePassed,
    OnAllIcePassed,
    OnServerApproached,
    OnInstalledCorpCardMoved,
    OnAccessed,
    OnOtherAccessed,
    OnTrashed,
    OnOtherTrashed,
    OnGroupTrashed,
    OnSuccessfulRun,
    OnOptionalAccessReplacement,
    OnRunEnded,
    OnSuccessfulRunEnded,
    OnTrace,
    OnTraceSuccessful,
    OnTagsGained,
    OnTagsRemoved,
    OnPsiRevealed,
    OnDamage,
    OnExposed,
    OnAdvancingCard,
    OnAdvancementPlaced,
    OnBadPublicity,
    OnPurgeVirus,
    OnUnsuccessfulRunEnded,
    OnClickSpent,
    OnBreach,
    OnBreachEnd,
    OnSubroutineBroken,
    OnTraceResult,
    OnCardsRevealed,
    OnCardsDrawn,
    OnCardUninstalled,
    OnSubroutineResolved,
    OnCreditsSpent,
    OnAbilityUsed,
    OnIceBypassed,
    OnActionFinished,
    OnCreditsGained,
    OnCreditsLost,
    OnOtherForfeited,
    OnForfeit,
    OnDiscardToHandSize,
    OnCardsTurnedFaceUp,
}

/// <summary>
/// The first member, NeutralCorp, is the default, so an unassigned Faction reads as NeutralCorp.
/// </summary>
public enum Faction
{
    NeutralCorp,
    NeutralRunner,
    Anarch,
    Criminal,
    Shaper,
    Apex,
    Adam,
    SunnyLebeau,
    HaasBioroid,
    Jinteki,
    NBN,
    Weyland,
}

/// <summary>
/// Borrowed (0) is the default, and InHand is last at 3.
/// </summary>
public enum HandCardState
{
    Borrowed,
    TileToCard,
    Returning,
    InHand,
}

public enum IceCleanupReason
{
    Uninstalled,
    Moved,
    SwappedOut,
    Derezzed,
}

public enum IndividualAccessState
{
    None,
    WhenAccessIndividualCheckpoint,
    ChooseAction,
    ChooseActionCheckpoint,
}

/// <summary>
/// None (0) is the default and differs from both JackOut (1) and Continue (2).
/// </summary>
public enum JackOutDecision
{
    None,
    JackOut,
    Continue,
}

public enum MatchEndReason
{
    None,
    Draw,
    Concede,
    CorpWinViaFlatline,
    CorpWinViaAgendaPoints,
    CorpWinViaCardEffect,
    RunnerWinViaDeck,
    RunnerWinViaAgendaPoints,
    RunnerWinViaCardEffect,
}

/// <summary>
/// Mulligan (3), NEW_CorpMulligan (4) and NEW_RunnerMulligan (5) are three separate values. Ended
/// is last at 8.
/// </summary>
public enum MatchState
{
    None,
    Waiting,
    StartOfTheGame,
    Mulligan,
    NEW_CorpMulligan,
    NEW_RunnerMulligan,
    BeforeFirstCorpTurn,
    InProgress,
    Ended,
}

public enum NextAccessChoiceType
{
    NextHQ,
    NextRnD,
    KnownCard,
}

public enum NonCardObject
{
    None,
    RnD,
    Archives,
    EmptyRemote,
    Stack,
    Heap,
}

public enum PlayerActionType
{
    None,
    ClickToDraw,
    ClickForCredit,
    PlayEventOrOp,
    Advance,
    Purge,
    TagTrash,
    InstallRunner,
    InstallCorp,
    Run,
    ShakeTag,
    PassPriority,
    PassPrevention,
    Activate,
    Rez,
    Score,
    BasicAccessTrash,
    StealAccessedCard,
    ReturnAccessedCard,
    SelectTrigger,
    Wish,
    AutoPump,
    AutoBreak,
    AutoPumpAndBreak,
}

/// <summary>
/// Both is 3, which equals Corporation | Runner (1 | 2) numerically, but the enum has no Flags
/// attribute.
/// </summary>
public enum PlayerSide
{
    None,
    Corporation,
    Runner,
    Both,
}

/// <summary>
/// The four non-None states are every combination of Active or Inactive with Open or Closed.
/// </summary>
public enum PriorityState
{
    None,
    ActiveOpen,
    InactiveOpen,
    ActiveClosed,
    InactiveClosed,
}

/// <summary>
/// PsiState orders the declares before the pays, while TraceState puts CorpPay before
/// RunnerDeclare. For example, value 2 is RunnerDeclare here but CorpPay in TraceState, so the two
/// enums' values cannot be exchanged by number.
/// </summary>
public enum PsiState
{
    None,
    CorpDeclare,
    RunnerDeclare,
    CorpPay,
    RunnerPay,
    Success,
    Fail,
}

public enum RulesScope
{
    None,
    Encounter,
    Breach,
    Run,
    Turn,
    NextCorpTurn,
    NextRunnerTurn,
    Intrinsic,
}

/// <summary>
/// Every non-None phase except EncounterIce names a prefix of RunState members. In RunState, the
/// encounter step is RunnerEncountersIce instead.
/// </summary>
public enum RunPhase
{
    None,
    Initiation,
    ApproachIce,
    EncounterIce,
    Movement,
    Success,
    RunEnds,
}

/// <summary>
/// RunnerEncountersIce is declared last (18), after RunEnds_Complete (17). A comparison by value
/// therefore does not place it between the ApproachIce and Movement states.
/// </summary>
public enum RunState
{
    None,
    Initiation_Announce,
    Initiation_PaidAbility,
    ApproachIce_Trigger_ApproachIce,
    ApproachIce_Window_RezIce,
    Movement_Trigger_PassIce,
    Movement_PaidAbility1,
    Movement_JackOut,
    Movement_MoveToNextPosition,
    Movement_PaidAbility2,
    Movement_Trigger_ApproachServer,
    Success_DeclareSuccessfulRun,
    Success_Breach,
    Success_BreachReplacement,
    RunEnds_CloseWindows,
    RunEnds_LoseUnspentBadPubCredits,
    RunEnds_UnsuccessfulIfNecessary,
    RunEnds_Complete,
    RunnerEncountersIce,
}

/// <summary>
/// Undetermined (0) is the default, so a new value is neither successful nor unsuccessful.
/// </summary>
public enum RunSuccessState
{
    Undetermined,
    Unsuccessful,
    Successful,
}

public enum SpendingType
{
    None,
    Play,
    Install,
    Advance,
    Run,
    Jackout,
    Rez,
    Use,
    Access,
    Steal,
    Score,
    TrashCorp,
    TrashRunner,
    Trace,
    RemoveTag,
    Psi,
}

public enum StartupMode
{
    None,
    HostServerInProcess,
    HostServerWithCorpAI,
    HostServerWithRunnerAI,
    ConnectToLocalServer,
    ConnectToConfiguredServer,
    HeadToHeadAis,
    ObserverOnlyAis,
}

/// <summary>
/// Some names here, such as Corporation, Run, Virus and Psi, match members of PlayerSide,
/// SpendingType or CounterType, but they belong to a separate type with different numeric values.
/// </summary>
public enum Subtype
{
    None,
    Bioroid,
    Clone,
    Corp,
    Cyborg,
    Department,
    Digital,
    Division,
    GMod,
    Liability,
    Megacorp,
    Natural,
    PoliceDepartment,
    Stealth,
    Subsidiary,
    Unsubstantiated,
    Ambush,
    Assassination,
    Expansion,
    Expendable,
    Initiative,
    NEXT,
    Psi,
    Public,
    Research,
    Security,
    Sensie,
    Source,
    Academic,
    Advertisement,
    Alliance,
    Beanstalk,
    Cast,
    Character,
    Corporation,
    DeepNet,
    Enforcer,
    Executive,
    Facility,
    Government,
    Hostile,
    Industrial,
    Political,
    Region,
    Ritzy,
    Seedy,
    Transaction,
    AP,
    Barrier,
    CodeGate,
    Deflector,
    Destroyer,
    Grail,
    Harmonic,
    Morph,
    Mythic,
    Observer,
    Sentry,
    Tracer,
    Trap,
    BlackOps,
    Condition,
    Current,
    Double,
    GrayOps,
    Lockdown,
    Mandate,
    Reprisal,
    Terminal,
    Triple,
    OffSite,
    Orgcrime,
    SecurityProtocol,
    Sysop,
    Unorthodox,
    Job,
    Mod,
    Priority,
    Run,
    Sabotage,
    Chip,
    Companion,
    Console,
    ConsumerGrade,
    Cybernetic,
    Gear,
    Link,
    Vehicle,
    Weapon,
    AI,
    Caissa,
    Cloud,
    Daemon,
    Decoder,
    Deva,
    Fracter,
    Icebreaker,
    Killer,
    Trojan,
    Virus,
    Clan,
    Connection,
    Directive,
    Genetics,
    Location,
    Remote,
    Virtual,
}

/// <summary>
/// The member names match PsiState, but CorpPay (2) comes before RunnerDeclare (3), which is the
/// reverse of PsiState's order.
/// </summary>
public enum TraceState
{
    None,
    CorpDeclare,
    CorpPay,
    RunnerDeclare,
    RunnerPay,
    Success,
    Fail,
}

public enum TrashReason
{
    None,
    CorpInstall,
    RunnerInstall,
    Damage,
    Cost,
    Access,
    IllegalHost,
    EventOrOpFinished,
    CorpTrashesResource,
    UniquenessViolation,
    CurrentExpired,
    LockdownExpired,
    SingleConsoleRestriction,
}

/// <summary>
/// FireOnce (0) is the default persistence.
/// </summary>
public enum TriggerPersistence
{
    FireOnce,
    FireMultipleTimes,
}

/// <summary>
/// Corp turn states take 1 to 10 and Runner turn states take 11 to 19. The Runner list has no draw
/// checkpoint, so it is one entry shorter.
/// </summary>
public enum TurnState
{
    None,
    CorpTurnInitialize,
    CorpPreTurnBeginsWindow,
    CorpTurnBeginsCheckpoint,
    CorpDrawCheckpoint,
    CorpActionPhaseTimingWindow,
    CorpAction,
    CorpEndActionPhaseCheckpoint,
    CorpDiscardAndCheckpoint,
    CorpPreEndOfTurnWindow,
    CorpEndOfTurnCheckpoint,
    RunnerTurnInitialize,
    RunnerPreTurnBeginsWindow,
    RunnerTurnBegins,
    RunnerActionPhaseTimingWindow,
    RunnerAction,
    RunnerEndActionPhaseCheckpoint,
    RunnerDiscard,
    RunnerPreEndOfTurnWindow,
    RunnerEndOfTurn,
}

/// <summary>
/// NoWait is the last member (21), not the default. An unassigned WaitReason reads Mulligan (0).
/// </summary>
public enum WaitReason
{
    Mulligan,
    Psi,
    Trace,
    EffectChoice,
    PreventionWindow,
    TimingWindow,
    ReactionWindow,
    NestedCostDecision,
    PayNestedCost,
    PickTargets,
    JackOut,
    ChooseAccess,
    AccessAction,
    Click,
    Discard,
    InstallTrash,
    PayCosts,
    CostChoice,
    RTA_OLD,
    RTA_NEW,
    Search,
    NoWait,
}
