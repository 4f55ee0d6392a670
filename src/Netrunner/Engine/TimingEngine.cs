/*
 * Runs the card game's rules as a stack of rule state machines (match, turn, run, encounter,
 * breach, card access, priority windows, ability executions and action procedures), where the last
 * list entry is the one being advanced. Each Update call moves the top machine one step, and that
 * step may push or pop machines. Events fire through FireTrigger into a waiting list, and each
 * Checkpoint turns that list into a reaction window. Player input arrives through public calls
 * that change the top machine. GetWaitState reports who must act next, and a null result means
 * Update can keep going. Paid actions go from Begin* to TransitionToCostPayment, then
 * PayUntilInput, then Update, then CompletePendingAction and a Finalize* method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Cards;
using Netrunner.Protocol;

namespace Netrunner.Engine
{
    /// <summary>
    /// Keeps the rules stack, the queue of fired triggers and a few values that carry over between
    /// steps (pending cost, X, a new current, discard skipping). Other code drives it by calling
    /// Update repeatedly and stopping whenever GetWaitState returns a non-null wait.
    /// </summary>
    public class TimingEngine
    {
        /// <summary>
        /// Game session used for the player log, the AI knowledge event streams, effect
        /// initialization and reaching the rules interface and game state from inside finalizers.
        /// </summary>
        private GameSession mGameSession;
        /// <summary>
        /// Carries out physical game changes the engine requests: drawing starting hands, trashing,
        /// moving cards and making remote servers.
        /// </summary>
        private CRulesInterface mRulesInterface;
        private CGameState mGameState;
        /// <summary>
        /// Ordered bottom to top. Most queries read the last entry with Last(), which throws on an
        /// empty list, so StartMatch must run before anything else. EndGame unwinds down to the
        /// Match entry.
        /// </summary>
        private List<RulesStateMachine> mStateStack = new List<RulesStateMachine>();
        /// <summary>
        /// Triggers that have fired but are not yet in a reaction window. Checkpoint swaps this
        /// list out and wraps its contents in a new ReactionWindow, so triggers only become
        /// choosable after a checkpoint.
        /// </summary>
        private List<AbilityActivation> mWaitingTriggers = new List<AbilityActivation>();
        /// <summary>
        /// When true, PrintIndented writes pushes, pops, checkpoints and trigger events to the
        /// console, indented four spaces per stack entry.
        /// </summary>
        private bool mLogStackChangesToConsole = false;

        /// <summary>
        /// Cost currently being paid. SetPendingCosts fills it, and PayUntilInput pays it or
        /// returns early so the interface can collect credits, X or effect-cost choices. It is
        /// reset to Costs.NONE once payment finishes.
        /// </summary>
        public Costs PendingCosts;
        /// <summary>
        /// Value chosen for X while paying. It is copied into play-ability, access-trash,
        /// activation and nested-cost invocation data, and reset to 0 when an action procedure or
        /// nested cost completes.
        /// </summary>
        public int X = 0;
        /// <summary>
        /// Set when a current is played. The next Checkpoint keeps this card, trashes any other
        /// current in the play zone, and then clears it.
        /// </summary>
        public CardInstance NewCurrent = null;
        /// <summary>
        /// Asks the next Checkpoint to trash the current in the play zone. Checkpoint asserts this
        /// is never set together with NewCurrent and clears it after use.
        /// </summary>
        public bool TrashCurrentDueToAgendaScoreOrSteal = false;
        /// <summary>
        /// One-shot flag read at the end of either player's action phase. When set, the discard
        /// step is skipped and the flag is cleared, so it affects only one turn.
        /// </summary>
        public bool SkipDiscard = false;

        public TimingEngine( CRulesInterface rulesInterface, CGameState gameState, GameSession gameSession )
        {
            mRulesInterface = rulesInterface;
            mGameState = gameState;
            mGameSession = gameSession;
        }

        /// <summary>
        /// Copies this engine's state into context.TimingEngine. Each state machine, ability
        /// activation and card reference goes through the context's lookup, so the copy points at
        /// the converted session's objects rather than this one's.
        /// </summary>
        public void Convert( ConversionContext context )
        {
            TimingEngine converted = context.TimingEngine;
            converted.mGameSession = context.GameSession;
            converted.mRulesInterface = context.RulesInterface;
            converted.mGameState = context.GameState;
            // Rebuilt in the same order, so the copy's top machine is the converted form of this
            // engine's top machine.
            converted.mStateStack = new List<RulesStateMachine>(mStateStack.Count);
            foreach( RulesStateMachine stateMachine in mStateStack )
            {
                converted.mStateStack.Add(context.GetRulesStateMachine<RulesStateMachine>(stateMachine));
            }
            converted.mWaitingTriggers = context.GetAbilityActivationList(mWaitingTriggers);
            converted.PendingCosts = PendingCosts;
            // Gives the copy a new list holding the same effect-cost entries instead of reusing
            // this engine's list object.
            converted.PendingCosts.EffectCosts = PendingCosts.EffectCosts?.ToList();
            converted.X = X;
            converted.NewCurrent = context.GetCardInstance(NewCurrent);
            converted.TrashCurrentDueToAgendaScoreOrSteal = TrashCurrentDueToAgendaScoreOrSteal;
            converted.SkipDiscard = SkipDiscard;
        }

        /// <summary>
        /// Returns the live stack list, not a copy, so any change a caller makes alters the
        /// engine's state.
        /// </summary>
        public List<RulesStateMachine> DEBUG_GetStateStack()
        {
            return mStateStack;
        }
        
        #region Timing Engine Querying

        /// <summary>
        /// Read from the topmost Turn, so it stays correct while a run, window or execution sits
        /// above it. It is None before the first turn is pushed, for example during mulligans.
        /// </summary>
        public PlayerSide GetActivePlayer()
        {
            Turn turn = GetCurrentTurn();
            if( turn != null )
            {
                return turn.ActivePlayer;
            }

            return PlayerSide.None;
        }
        
        public Turn GetCurrentTurn()
        {
            return GetTopmostStateMachineOfType<Turn>();
        }

        /// <summary>
        /// Reports a priority state only when a paid-ability window is on top and has no pending
        /// checkpoint. A window still waiting on a checkpoint, which may have pushed a reaction
        /// window, reports None.
        /// </summary>
        public PriorityState GetPriorityState()
        {
            if( mStateStack.Last() is PaidAbilityWindow pow )
            {
                if( !pow.NeedsCheckpoint )
                {
                    return pow.State;
                }
            }
            return PriorityState.None;
        }

        /// <summary>
        /// A click is owed only while an ActionWindow is on top and no action has yet been taken in
        /// it. The click belongs to the active player of the current turn.
        /// </summary>
        public PlayerSide GetClickPlayer()
        {
            if( mStateStack.Last() is ActionWindow aw )
            {
                if( aw.ActionTaken == false )
                {
                    return GetActivePlayer();
                }
            }
            return PlayerSide.None;
        }

        public bool InReactionWindow()
        {
            return mStateStack.Last() is ReactionWindow;
        }

        public bool IsChoosingAction()
        {
            return mStateStack.Last() is ActionWindow;
        }

        /// <summary>
        /// GetCurrentStateMachine asserts that the top entry is a ReactionWindow. Callers should
        /// check InReactionWindow first.
        /// </summary>
        public List<AbilityActivation> GetActivatableReactionWindowInstances()
        {
            return GetCurrentStateMachine<ReactionWindow>().GetActivatableInstancesForPriorityPlayer();
        }

        /// <summary>
        /// None when the top entry is not a reaction window, or when the window itself has no
        /// priority player left.
        /// </summary>
        public PlayerSide GetReactionPriorityPlayer()
        {
            if( mStateStack.Last() is ReactionWindow rw )
            {
                return rw.GetPriorityPlayer();
            }

            return PlayerSide.None;
        }
        
        /// <summary>
        /// Returns the interrupt window's live trigger list, so removing entries from it changes
        /// the window.
        /// </summary>
        public List<AbilityActivation> GetPreventionTriggerInstances()
        {
            return GetCurrentStateMachine<InterruptWindow>().PendingTriggers;
        }

        #region Match 

        /// <summary>
        /// The three match queries read the topmost Match and dereference it, so they throw before
        /// StartMatch has pushed one.
        /// </summary>
        public MatchState GetMatchState()
        {
            return GetTopmostStateMachineOfType<Match>().State;
        }

        public MatchEndReason GetMatchEndReason()
        {
            return GetTopmostStateMachineOfType<Match>().MatchEndReason;
        }
        
        public PlayerSide GetMatchWinner()
        {
            return GetTopmostStateMachineOfType<Match>().Winner;
        }
        
        #endregion

        #region Turn

        /// <summary>
        /// None when no Turn exists yet, for example while the match is still in mulligans.
        /// </summary>
        public TurnState GetTurnState()
        {
            return GetCurrentTurn()?.State ?? TurnState.None;
        }

        /// <summary>
        /// A discard is owed only when the Turn itself is on top, with no window above it, and the
        /// discard step has found the hand over its limit.
        /// </summary>
        public PlayerSide GetDiscardPlayer()
        {
            Turn turn = mStateStack.Last() as Turn;
            if (turn == null || !turn.AwaitingDiscard)
            {
                return PlayerSide.None;
            }
            return turn.ActivePlayer;
        }
        #endregion

        #region Run

        /// <summary>
        /// True only while the Run is the top entry and ExecuteRunStep's jack-out step has raised
        /// the flag. JackOut and ContinueRun clear it.
        /// </summary>
        public bool IsAwaitingJackOutDecision()
        {
            return mStateStack.Last() is Run run && run.AwaitingJackOutDecision;
        }
        
        /// <summary>
        /// None outside a run. Inside nested machines it still reports the run's step, because it
        /// searches for the topmost Run rather than reading the top entry.
        /// </summary>
        public RunState GetRunState()
        {
            Run run = GetTopmostStateMachineOfType<Run>();
            return run?.CurrentStep ?? RunState.None;
        }

        public Run GetTopRunStructureOrNull()
        {
            return GetTopmostStateMachineOfType<Run>();
        }

        /// <summary>
        /// Asserts that a breach is the top entry. GetCurrentBreachOrNull below searches the whole
        /// stack and returns null when there is no breach.
        /// </summary>
        public Breach GetCurrentBreachOrAssert()
        {
            return GetCurrentStateMachine<Breach>();
        }
        
        public Breach GetCurrentBreachOrNull()
        {
            return GetTopmostStateMachineOfType<Breach>();
        }

        /// <summary>
        /// Encounter state of the topmost encounter, or EncounterState.None when no encounter is on
        /// the stack.
        /// </summary>
        public EncounterState GetPlaceholderEncounterState()
        {
            Encounter encounter = GetTopmostStateMachineOfType<Encounter>();
            if( encounter != null )
            {
                return encounter.State;
            }

            return EncounterState.None;
        }

        /// <summary>
        /// IceRemainingInRun is a 1-based position counted up from index 0, so the ice being
        /// approached is Ice[remaining - 1]. For a server with three ice, a run starts with
        /// remaining = 3 and approaches Ice[2] first. The result is null outside the two approach
        /// steps.
        /// </summary>
        public CardInstance GetApproachedIce()
        {
            Run run = GetTopmostStateMachineOfType<Run>();
            RunState runState = run?.CurrentStep ?? RunState.None;
            if (runState == RunState.ApproachIce_Trigger_ApproachIce |
                runState == RunState.ApproachIce_Window_RezIce)
            {
                return run.CurrentTarget.Ice[mGameState.IceRemainingInRun - 1];
            }

            return null;
        }

        public CardInstance GetEncounteredIce()
        {
            Encounter encounter = GetTopmostStateMachineOfType<Encounter>();
            return encounter?.EncounteredIce;
        }
        
        public Server GetRunServer()
        {
            Run run = GetTopmostStateMachineOfType<Run>();
            return run?.CurrentTarget;
        }

        public IndividualCardAccess GetCurrentAccessStructure()
        {
            return GetTopmostStateMachineOfType<IndividualCardAccess>();
        }

        /// <summary>
        /// One flag per final subroutine of the encountered ice, in subroutine order. For three
        /// subroutines with only the second broken, the result is [false, true, false]. The result
        /// is null outside an encounter.
        /// </summary>
        public List<bool> GetBrokenSubroutines()
        {
            Encounter encounter = GetTopmostStateMachineOfType<Encounter>();
            if( encounter == null )
            {
                return null;
            }

            List<bool> brokenSubroutines = new List<bool>();
            foreach( Ability subroutine in encounter.EncounteredIce.GetFinalSubroutines() )
            {
                brokenSubroutines.Add(encounter.BrokenSubroutines.Contains(subroutine));
            }

            return brokenSubroutines;
        }

        /// <summary>
        /// Card of the topmost individual access, or null when no card is being accessed.
        /// </summary>
        public CardInstance GetAccessedCard()
        {
            IndividualCardAccess access = GetTopmostStateMachineOfType<IndividualCardAccess>();
            return access?.Card;
        }

        /// <summary>
        /// All cards accessed in the topmost breach, or null when no breach is active.
        /// </summary>
        public List<CardInstance> GetAllAccessedCards()
        {
            Breach breach = GetTopmostStateMachineOfType<Breach>();
            return breach?.GetAllAccessedCards();
        }

        public Server GetBreachedServer()
        {
            Breach breach = GetTopmostStateMachineOfType<Breach>();
            return breach?.Server;
        }

        /// <summary>
        /// False outside a breach. Inside one, it reports whether this breach may access the
        /// server's root.
        /// </summary>
        public bool CanAccessRootInCurrentBreach()
        {
            Breach breach = GetTopmostStateMachineOfType<Breach>();
            return breach?.IncludeRoot ?? false;
        }
        #endregion

        #region Instructions

        /// <summary>
        /// Looks only at the top entry's innermost context. It returns null when the top entry is
        /// not an execution context, or when that context is an option, mode, loop or nested-cost
        /// context.
        /// </summary>
        private InstructionContext GetCurrentInstructionContextOrNull()
        {
            ExecutionContext ec = mStateStack.Last() as ExecutionContext;
            return ec?.ContextStack.LastOrDefault() as InstructionContext;
        }

        /// <summary>
        /// Unlike the helper above, uses LastOrDefault, so it also returns null on an empty stack.
        /// </summary>
        public ExecutionContext GetTopExecutionContextOrNull()
        {
            return mStateStack.LastOrDefault() as ExecutionContext;
        }

        /// <summary>
        /// A decision is outstanding only while the top execution context's innermost instruction
        /// waits for resolution-time choices. AdvanceCurrentInstruction fills CurrentDecision and
        /// SubmitDecisionResponse clears it.
        /// </summary>
        public DecisionRequest GetCurrentDecision()
        {
            if( mStateStack.Last() is ExecutionContext ec )
            {
                InstructionContext ic = ec.ContextStack.Last() as InstructionContext;
                if( ic != null && ic.CurrentInstructionState == InstructionState.AwaitingChoices )
                {
                    return ic.CurrentDecision;
                }
            }
            return null;
        }

        public List<AvailableAction> GetResolutionTimeActions()
        {
            return GetCurrentInstructionContextOrNull()?.ResolutionTimeActions;
        }

        public string GetResolutionTimeActionsPrompt()
        {
            return GetCurrentInstructionContextOrNull()?.ResolutionTimeActionsPrompt;
        }

        /// <summary>
        /// Throws when no effects are imminent, because it indexes element 0 with no bounds check.
        /// </summary>
        public RulesEffect GetImminentInstructionForInterruption()
        {
            return GetImminentEffects()[0];
        }

        /// <summary>
        /// Reads the effects the topmost interrupt window is holding back, taken from that window's
        /// execution context. It returns null when the innermost context there is not an
        /// instruction context.
        /// </summary>
        public List<RulesEffect> GetImminentEffects()
        {
            InterruptWindow iw = GetTopmostStateMachineOfType<InterruptWindow>();
            Asserts.True(iw != null, "GetImminentEffects assumes an interrupt window is active");
            InstructionContext ic = iw.ExecutionContext?.ContextStack.LastOrDefault() as InstructionContext;
            return ic?.ImminentEffects;
        }

        public T FindImminentEffect<T>() where T : RulesEffect
        {
            // At most one imminent effect of type T is allowed, so callers get that one effect or
            // null.
            Asserts.True(GetImminentEffects().Count(ie => ie is T) <= 1, "Shouldn't have multiple effects of the same type imminent");
            return (T)GetImminentEffects().FirstOrDefault(ie => ie is T);
        }

        public AbilityActivation GetExecutingAbilityActivation()
        {
            return GetCurrentStateMachine<ExecutionContext>().AbilityActivation;
        }

        public NestedCost GetNestedCostForCurrentInstruction()
        {
            // Only valid while a nested cost context is the innermost context of the top execution
            // context.
            NestedCostContext ncc = GetCurrentStateMachine<ExecutionContext>().ContextStack.Last() as NestedCostContext;
            Asserts.NotNull(ncc);
            return ncc.CalculatedNestedCost;
        }

        /// <summary>
        /// Collects the targets already chosen for the earlier target slots in the current group
        /// and passes them to the generator for the current slot. For example, TargetIndex 2
        /// receives the targets from slots 0 and 1. ValidTargets is then replaced with the
        /// instruction's safe targets. The group index is written back to the instruction context,
        /// so this query changes state, and GetWaitState calls it.
        /// </summary>
        public TargetDefinition GetTargetDefinitionForCurrentInstruction()
        {
            ExecutionContext ec = GetCurrentStateMachine<ExecutionContext>();
            InstructionContext ic = ec.ContextStack.LastOrDefault() as InstructionContext;
            List<CardInstance> previousTargets = new List<CardInstance>();
            for( int i = 0; i < ic.TargetIndex; i++ )
            {
                previousTargets.AddRange(ec.AbilityActivation.Data.GetTargetList(ic.TargetGroupIndex, i));
            }

            TargetDefinition td = ec.GetExecutingInstruction().TargetGenerators[ic.TargetIndex](ec.AbilityActivation.Data, previousTargets);
            td.ValidTargets = ec.GetExecutingInstruction().GetSafeTargets(ic.TargetIndex, ec.AbilityActivation.Data, previousTargets);
            ic.TargetGroupIndex = td.GroupIndex;
            return td;
        }

        /// <summary>
        /// Builds an instruction's effects for prediction only. Effects are initialized for
        /// prediction against the source card and no activation, so nothing is queued or resolved.
        /// An instruction without an effects function predicts an empty array.
        /// </summary>
        public RulesEffect[] PredictInstructionEffects( InstructionDefinition instruction, AbilityInvocationData invocationData )
        {
            if( instruction.EffectsFunc == null )
            {
                return new RulesEffect[0];
            }

            RulesEffect[] effects = instruction.EffectsFunc(invocationData);
            foreach( RulesEffect effect in effects )
            {
                effect.InitializePrediction(mGameSession, invocationData.SourceCard, null);
            }
            return effects;
        }

        /// <summary>
        /// Predicts only for an instruction with exactly one target generator, at its first target
        /// slot. It returns null in every other case.
        /// </summary>
        public RulesEffect[] PredictEffectsFromSimpleTargetChoice( List<CardInstance> targets )
        {
            ExecutionContext ec = GetCurrentStateMachine<ExecutionContext>();
            InstructionContext ic = ec.ContextStack.LastOrDefault() as InstructionContext;
            if( ic.CurrentInstructionState != InstructionState.AwaitingTargets && ic.TargetGroupIndex != 0 )
            {
                return null;
            }
            if( ic.TargetIndex != 0 )
            {
                return null;
            }
            if( ec.GetExecutingInstruction() == null )
            {
                return null;
            }
            if( ec.GetExecutingInstruction().TargetGenerators?.Length != 1 )
            {
                return null;
            }

            // Prediction runs on a shallow copy whose target groups are replaced by a single group
            // holding one copy of the given targets. The live activation's chosen targets are not
            // touched.
            AbilityInvocationData predictionData = ec.AbilityActivation.Data.GetShallowCopy();
            predictionData.TargetGroups = new List<List<List<CardInstance>>>();
            predictionData.TargetGroups.Add(new List<List<CardInstance>>());
            predictionData.TargetGroups[0].Add(targets.ToList());
            InstructionDefinition instruction = ec.GetExecutingInstruction();
            return PredictInstructionEffects(instruction, predictionData);
        }

        /// <summary>
        /// Walks the stack from the top. For each interrupt window it looks at the entry directly
        /// below it, which is the execution context ReplacementAndInterrupts paused. The loop stops
        /// at index 1 because index 0 has nothing below it.
        /// </summary>
        public void PreventImminentInstructionContainingEffectOfType<T>() where T : RulesEffect
        {
            for( int i = mStateStack.Count - 1; i >= 1; i-- )
            {
                if( mStateStack[i] is InterruptWindow )
                {
                    ExecutionContext ec = mStateStack[i - 1] as ExecutionContext;
                    if( ec != null && ec.GetTopInstructionContext().CurrentInstructionState == InstructionState.Imminent )
                    {
                        if( ec.GetTopInstructionContext().ImminentEffects.Any(e => e is T) )
                        {
                            // Clearing the effects and jumping to AwaitingCheckpoint skips the
                            // OnActivate loop entirely. The instruction still checkpoints and
                            // moves on to the next instruction of its ability.
                            ec.GetTopInstructionContext().ImminentEffects.Clear();
                            ec.GetTopInstructionContext().CurrentInstructionState = InstructionState.AwaitingCheckpoint;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes one specific effect from every interrupted imminent instruction and lets the
        /// others resolve. An effect that is not in a list is left alone, because List.Remove does
        /// nothing then.
        /// </summary>
        public void RemoveImminentEffect( RulesEffect toRemove )
        {
            for( int i = mStateStack.Count - 1; i >= 1; i-- )
            {
                if( mStateStack[i] is InterruptWindow )
                {
                    ExecutionContext ec = mStateStack[i - 1] as ExecutionContext;
                    if( ec != null && ec.GetTopInstructionContext().CurrentInstructionState == InstructionState.Imminent )
                    {
                        ec.GetTopInstructionContext().ImminentEffects.Remove(toRemove);
                    }
                }
            }
        }

        #endregion

        public int GetResolvingSubroutineIndex()
        {
            // Takes the topmost execution context that is running a subroutine, even when other
            // contexts sit above it. The result is -1 when no subroutine is resolving.
            ExecutionContext ec = mStateStack.LastOrDefault(s => s is ExecutionContext ec && ec.AbilityActivation?.Ability?.AbilityType == AbilityType.Subroutine) as ExecutionContext;
            return ec?.AbilityActivation?.SubroutineIndex ?? -1;
        }

        /// <summary>
        /// Every execution context with searched cards is collected. Exactly one returns its list,
        /// none returns a new empty list, and two or more throws, because callers expect a single
        /// active search.
        /// </summary>
        public IReadOnlyList<CardInstance> GetSearchedCards()
        {
            List<ExecutionContext> ecs =
                mStateStack.Where(s => s is ExecutionContext ec && ec.AbilityActivation.Data.SearchedCards.Any()).Cast<ExecutionContext>().ToList();
            if( ecs.Count == 1 )
            {
                return ecs[0].AbilityActivation.Data.SearchedCards;
            }else if( ecs.Count > 1 )
            {
                throw new Exception("Two searches active at once. This means we need to get more careful with set-aside states");
            }
            else
            {
                return new List<CardInstance>();
            }
        }

        public List<CardInstance> GetSearchCandidates()
        {
            ExecutionContext ec = GetCurrentStateMachine<ExecutionContext>();
            // The filter runs with the top execution context's invocation data, so the search must
            // be driven by the ability currently on top.
            return mGameState.SearchCardPool.Where(card => mGameState.SearchParams.FilterFunc(ec.AbilityActivation.Data, card))
                .ToList();
        }
        
        public bool CurrentWindowAllowsNonIceRez()
        {
            // Non-ice rezzing is allowed outside runs (RunState.None) and in three run windows:
            // after initiation, in the approach rez window and in the second movement paid window.
            return GetRunState() == RunState.None ||
                   GetRunState() == RunState.Initiation_PaidAbility ||
                   GetRunState() == RunState.ApproachIce_Window_RezIce ||
                   GetRunState() == RunState.Movement_PaidAbility2;
        }
        
        public bool IsAccessFinished()
        {
            // The breach on top has finished once its access options list no access types.
            Breach breach = GetCurrentStateMachine<Breach>();
            return breach.GetAccessOptions(mGameState).AccessTypes.Count == 0;
        }

        /// <summary>
        /// Decides whether Update may resolve instances[0] without asking anyone. GetWaitState uses
        /// the same answer to decide whether the reaction window needs player input. It is true for
        /// one mandatory trigger, for any subroutine window, or when all triggers are mandatory and
        /// can be batched.
        /// </summary>
        private bool CanAutomaticallyPickFirstTrigger( ReactionWindow reactionWindow, List<AbilityActivation> instances )
        {
            //If there are zero instances to pick from, there's nothing to pick
            if( instances.Count == 0 )
            {
                return false;
            }
            //If there's only one instance to pick from, and it's not optional, don't prompt the player. Matches NRDB
            bool oneOnlyIsMandatory = instances.Count == 1 && !instances[0].Optional;
            
            //If this is a subroutine resolution window, the result is trivial
            bool isSubroutineWindow = reactionWindow.IsSubroutineWindow;

            
            //If we're batching and there's only one thing we could batch, allow the batch
            //We only allow batching when all the triggers are mandatory, so there's no decision point
            bool allAreMandatory = instances.All( instance => !instance.Optional );
            
            // Compares source cards by reference, so two copies of the same card title count as
            // different sources.
            bool allFromTheSameSource = instances.All(instance => instance.Data.SourceCard == instances[0].Data.SourceCard );

            // Counts distinct originating abilities. A non-persistent ability is traced back
            // through its delayed-trigger creators, so several delayed triggers made by the same
            // ability count as one. Persistent abilities are counted as they are.
            int numUniqueSource = instances.Select(instance =>
            {
                Ability ability = instance.Ability;
                if( !ability.IsPersistentAbility )
                {
                    while( ability.DelayedTriggerCreationData != null )
                    {
                        ability = ability.DelayedTriggerCreationData.SourceAbility;
                    }
                }
                return ability;
            }).Distinct().Count();
            // Example: three mandatory triggers from one card that all trace back to one ability
            // give numUniqueSource = 1, so this is true.
            bool allAreOfTheSameEffect = allFromTheSameSource && numUniqueSource == 1;
            
            // Despite its name, this value only requires the same card and ability and that the
            // first instance's ability allows batching. Optionality is checked separately by
            // allAreMandatory.
            bool allAreOptionalButOneBatchableType = allAreOfTheSameEffect && instances[0].Ability.BatchMultipleTriggers;
            
            
            // True when the first instance has an auto-trigger step and every instance shares that
            // same step.
            bool iceApproachMulti = instances[0].Ability.AutoTriggerStep != AutoTriggerStep.None && instances.All(instance =>
                instance.Ability.AutoTriggerStep == instances[0].Ability.AutoTriggerStep);
            
            //If one of the batching options is available, we can still pick automatically
            bool batchingOptionAvailable = allAreMandatory && (allAreOptionalButOneBatchableType || iceApproachMulti);
            
            // Only one of the three routes has to hold. Batching still requires every instance to
            // be mandatory.
            return oneOnlyIsMandatory || isSubroutineWindow || batchingOptionAvailable;
        }

        /// <summary>
        /// Decides whether an ability of a card may fire or be used right now. A false result from
        /// OnlyActiveIfFunc vetoes everything, even on an active card. A null function gives null,
        /// which is not equal to false, so it does not veto. An active card enables every ability.
        /// On an inactive card, the checks that follow grant specific exceptions in order.
        /// </summary>
        public bool IsAbilityActive( CardInstance card, Ability ability )
        {
            if (ability.OnlyActiveIfFunc?.Invoke(card) == false) 
                return false;
            
            //If the card is active, all abilities are global unless otherwise specified
            if( card.IsActive )
            {
                return true;
            }
            
            /*
             * EXCEPTIONS
             */
            
            //Trigger effect with a face-down accessed card
            if( ability.Triggers.Contains(EventTrigger.OnAccessed) &&
                this.GetAccessedCard() == card)
            {
                return true;
            }

            // An ability bound to a zone is active whenever its card is in that zone, whatever the
            // card's other state.
            if( ability.AlwaysActiveInZone != CardInstanceZoneType.None )
            {
                if( ability.AlwaysActiveInZone == card.Zone )
                {
                    return true;
                }
            }
            
            //Stolen cards can still have their OnStolen ability fire, at least in this framework
            if( ability.Triggers.Contains(EventTrigger.OnStolen) &&
                card.Zone == CardInstanceZoneType.RunnerScorePile)
            {
                return true;
            }

            // An exiled corp card can still fire its own on-forfeit ability.
            if( ability.Triggers.Contains(EventTrigger.OnForfeit) &&
                card.Zone == CardInstanceZoneType.CorpExile )
            {
                return true;
            }
            
            if( ability.Triggers.Contains(EventTrigger.OnTrashed) )
            {
                return true;
            }
            
            if( ability.Triggers.Contains(EventTrigger.OnCardUninstalled) )
            {
                return true;
            }
            
            if( ability.Triggers.Contains(EventTrigger.OnInstalledCorpCardMoved) )
            {
                return true;
            }

            // When the ability is explicitly qualified as always active, regardless of trigger type
            if (ability.IsAlwaysActive)
            {
                return true;
            }
            
            // Subroutines are always treated as active, so ice subroutines resolve even when the
            // ice card is not active.
            if( ability.AbilityType == AbilityType.Subroutine )
            {
                return true;
            }

            // A trash-related ability on an inactive card stays active when an instance of it
            // already sits in a reaction window on the stack or in the waiting list. The
            // waiting-list check is inside the loop, so it is only consulted when at least one
            // reaction window exists.
            if (ability.Triggers.Contains(EventTrigger.OnTrashed) || ability.Triggers.Contains(EventTrigger.OnOtherTrashed) )
            {
                foreach( RulesStateMachine rsm in mStateStack )
                {
                    if( rsm is ReactionWindow rw )
                    {
                        
                        //Very hacky. Allow a trash ability to fire if there's already a window for it even if it would be neutralized
                        //But this is certainly an easier time if they're later in the chain
                        if( rw.GetAllInstances().Any(abilityActivation => abilityActivation.Ability == ability )) return true; 
                    
                        if( mWaitingTriggers.Any(abilityActivation => abilityActivation.Ability == ability ) )
                            return true;
                    }
                }
            }
            
            //Active window, as these are snapshotted
            return false;
        }

        /// <summary>
        /// Works out which card and ability are paying an effect cost. A top ActionProcedure gives
        /// its pending action's card and ability, or the accessed card when stealing. A top
        /// ExecutionContext gives its activation's source instead. Both checks read the same top
        /// entry, so at most one of them applies, and both stay null otherwise.
        /// </summary>
        public Costs.EffectCostContext CreateEffectCostContextForPendingActionOrAbilityInProgress(AbilityInvocationData nestedCostAbilityInvocationData)
        {
            CardInstance sourceCard = null;
            Ability sourceAbility = null;
            ActionProcedure ap = mStateStack.LastOrDefault() as ActionProcedure;
            
            if( ap != null )
            {
                sourceCard = ap.PendingAction?.Card1;
                sourceAbility = ap.PendingAction?.Ability;
                if( ap.PendingAccessAction == AccessAction.Steal )
                {
                    sourceCard = mGameState.AccessedCard;
                }
            }
            
            ExecutionContext ec = mStateStack.LastOrDefault() as ExecutionContext;
            if(  ec != null )
            {
                sourceCard = ec.AbilityActivation.Data.SourceCard;
                sourceAbility = ec.AbilityActivation.Data.SourceAbility;
            }
            
            return new Costs.EffectCostContext( mGameSession, sourceCard, sourceAbility, nestedCostAbilityInvocationData );
        }
        
        // The "get wait state" logic should match what the front-end needs to show interface, since we're using this for AI
        public WaitState GetWaitState()
        {
            // Checks who must act, in a fixed order: mulligan, psi, trace, search,
            // action-procedure states, priority windows, execution-context choices, reaction
            // window, decision, interrupt window, breach choice, access choice, jack-out, click
            // and discard. Earlier checks win. A null result means nobody is needed and Update may
            // run again.
            if (GetMatchState() == MatchState.NEW_CorpMulligan)
            {
                //Corp always mulligans
                return new WaitState(WaitReason.Mulligan, PlayerSide.Corporation);
            }
            else if (GetMatchState() == MatchState.NEW_RunnerMulligan)
            {
                return new WaitState(WaitReason.Mulligan, PlayerSide.Runner);
            }

            // Psi and trace states live on the game state, not the stack, so they block everything
            // else while they are active.
            PsiState psiState = mGameState.PsiState;
            switch( psiState )
            {
                case PsiState.CorpDeclare:
                case PsiState.CorpPay:
                {
                    return new WaitState( WaitReason.Psi, PlayerSide.Corporation );
                }
                case PsiState.RunnerDeclare:
                case PsiState.RunnerPay:
                {
                    return new WaitState( WaitReason.Psi, PlayerSide.Runner );
                }
                default:
                    TraceState traceState = mGameState.TraceState;
                    switch( traceState )
                    {
                        case TraceState.CorpDeclare:
                        case TraceState.CorpPay:
                            return new WaitState( WaitReason.Trace, PlayerSide.Corporation );
                        case TraceState.RunnerDeclare:
                        case TraceState.RunnerPay:
                            return new WaitState( WaitReason.Trace, PlayerSide.Runner );
                        default:
                        {
                            // A search in progress always waits on its searching player, whatever
                            // is on the stack.
                            if( mGameState.SearchParams != null )
                            {
                                return new WaitState(WaitReason.Search, mGameState.SearchParams.SearchPlayer);
                            }

                            // An action procedure on top waits for the player who started it while
                            // it is choosing install trashes, choosing among several cost options,
                            // or paying costs.
                            if (mStateStack.Last() is ActionProcedure apc)
                            {
                                if (apc.ActionProcedureState == ActionProcedureState.AwaitingTrash)
                                {
                                    return new WaitState(WaitReason.InstallTrash, apc.PendingActionPlayer);
                                }

                                if (apc.ActionProcedureState == ActionProcedureState.AwaitingCostChoice)
                                {
                                    return new WaitState(WaitReason.CostChoice, apc.PendingActionPlayer);
                                }
                                
                                if (apc.ActionProcedureState == ActionProcedureState.AwaitingCosts)
                                {
                                    return new WaitState(WaitReason.PayCosts, apc.PendingActionPlayer);
                                }
                            }

                            // A paid-ability window on top that has no pending checkpoint waits on
                            // the active player in the Active states and on the opponent in the
                            // Inactive states.
                            switch (GetPriorityState())
                            {
                                case PriorityState.ActiveOpen:
                                case PriorityState.ActiveClosed:
                                    return new WaitState(WaitReason.TimingWindow, GetActivePlayer());
                                case PriorityState.InactiveOpen:
                                case PriorityState.InactiveClosed:
                                    return new WaitState(WaitReason.TimingWindow, GetActivePlayer().GetOpponent());

                                default:
                                    ExecutionContext ec = mStateStack.Last() as ExecutionContext;
                                    if (ec != null)
                                    {
                                        if (ec.ContextStack.Any())
                                        {
                                            OptionSelectionContext osc = ec.ContextStack.Last() as OptionSelectionContext;
                                            if (osc != null)
                                            {
                                                // A ChoiceIndex of -1 means no option has been
                                                // chosen yet. Once one is chosen,
                                                // UpdateExecutionContext pushes that branch.
                                                if (osc.ChoiceIndex == -1)
                                                {
                                                    return new WaitState(WaitReason.EffectChoice, osc.Node.ChoosingPlayer);
                                                }
                                            }
                                        }

                                        if (ec.ContextStack.Any())
                                        {
                                            ModeSelectionContext msc = ec.ContextStack.Last() as ModeSelectionContext;
                                            if (msc != null)
                                            {
                                                // A mode context waits only while a pick is
                                                // outstanding and resolutions remain. Each pick
                                                // resets ChoiceIndex to -1 and decrements
                                                // NumResolutionsLeft.
                                                if (msc.ChoiceIndex == -1 && msc.NumResolutionsLeft > 0)
                                                {
                                                    return new WaitState(WaitReason.EffectChoice, msc.Node.ChoosingPlayer);
                                                }
                                            }
                                        }

                                        if (ec.ContextStack.Any())
                                        {
                                            NestedCostContext ncc = ec.ContextStack.Last() as NestedCostContext;
                                            if (ncc != null)
                                            {
                                                // A nested cost waits first for the decision to pay
                                                // (NestedCostDecision) and then, once ChoseToPay is
                                                // set, for the payment itself (PayNestedCost), both
                                                // from the side the cost names.
                                                if (ncc.State == NestedCostPaymentState.WaitingForDecision)
                                                {
                                                    return new WaitState(WaitReason.NestedCostDecision, ncc.CalculatedNestedCost.Side);
                                                }
                                            }

                                        }

                                        if (ec.ContextStack.Any())
                                        {
                                            NestedCostContext ncc = ec.ContextStack.Last() as NestedCostContext;
                                            if (ncc != null)
                                            {
                                                if (ncc.State == NestedCostPaymentState.ChoseToPay)
                                                {
                                                    return new WaitState(WaitReason.PayNestedCost, ncc.CalculatedNestedCost.Side);
                                                }
                                            }

                                        }
                                        if( ec.ContextStack.Any() )
                                        {
                                            InstructionContext ic = ec.ContextStack.Last() as InstructionContext;
                                            if( ic != null )
                                            {
                                                if( ic.CurrentInstructionState == InstructionState.AwaitingTargets )
                                                {
                                                    AbilityActivation ai = ec.AbilityActivation;
                                                    // This call also writes the instruction's
                                                    // TargetGroupIndex. The chooser is the definition's
                                                    // ChoosingPlayer when one is set, otherwise the
                                                    // activation's controller.
                                                    TargetDefinition td = GetTargetDefinitionForCurrentInstruction();
                                                    PlayerSide choosingPlayer = ai.Controller;
                                                    if( td.ChoosingPlayer != PlayerSide.None )
                                                    {
                                                        choosingPlayer = td.ChoosingPlayer;
                                                    }
                                                    return new WaitState(WaitReason.PickTargets, choosingPlayer);
                                                }
                                                
                                                if( ic.CurrentInstructionState == InstructionState.Imminent )
                                                {
                                                    // An imminent instruction with resolution-time
                                                    // actions waits for their player. Otherwise null is
                                                    // returned at once, skipping every check below, so
                                                    // Update goes on to activate the effects.
                                                    if( ic.ResolutionTimeActions != null )
                                                    {
                                                        return new WaitState(WaitReason.RTA_NEW, ic.ResolutionTimeActionsPlayer);
                                                    }
                                                    return null;
                                                }
                                            }
                                        }
                                    }

                                    // Subroutine windows never wait here. Another reaction window
                                    // waits only when its priority player has activatable triggers
                                    // that cannot be auto-picked.
                                    if( mStateStack.Last() is ReactionWindow { IsSubroutineWindow: false } pickWindow )
                                    {
                                        List<AbilityActivation> instances = pickWindow.GetActivatableInstancesForPriorityPlayer();
                                        if( instances.Count > 0 )
                                        {
                                            if( !CanAutomaticallyPickFirstTrigger( pickWindow, instances ) )
                                            {
                                                return new WaitState( WaitReason.ReactionWindow, pickWindow.GetPriorityPlayer() );
                                            }
                                        }
                                    }

                                    DecisionRequest decision = GetCurrentDecision();
                                    if( decision != null )
                                    {
                                        // Decision requests must name their deciding player, so
                                        // the wait always names a side.
                                        Asserts.True( decision.DecidingPlayer != PlayerSide.None,"Decision requests must explicitly specify player" );
                                        return new WaitState(WaitReason.EffectChoice, decision.DecidingPlayer);
                                    }

                                    if( mStateStack.Last() is InterruptWindow inw )
                                    {
                                        // An interrupt window waits unless exactly one trigger is
                                        // pending and that trigger is mandatory. Update's
                                        // interrupt branch calls Single() on the list and relies
                                        // on this rule.
                                        if( inw.PendingTriggers.Count != 1 || inw.PendingTriggers.Single().Optional )
                                        {
                                            return new WaitState(WaitReason.PreventionWindow, inw.PriorityPlayer);
                                        }
                                    }

                                    // During a breach that is choosing its next card, the runner
                                    // must pick an access.
                                    if( mStateStack.Last() is Breach { State: BreachState.ChooseCard } bw )
                                    {
                                        return new WaitState(WaitReason.ChooseAccess, PlayerSide.Runner);
                                    }

                                    // The runner must choose an action for the card being accessed
                                    // until AccessActionChosen clears AwaitingChoice.
                                    if( mStateStack.Last() is IndividualCardAccess ica && ica.AwaitingChoice )
                                    {
                                        return new WaitState(WaitReason.AccessAction, PlayerSide.Runner);
                                    }

                                    if( IsAwaitingJackOutDecision() )
                                    {
                                        return new WaitState(WaitReason.JackOut, PlayerSide.Runner);
                                    }

                                    // Clicks and discards come last, so any pending window or
                                    // choice is settled before the turn moves on.
                                    PlayerSide clickPlayer = GetClickPlayer();
                                    if( clickPlayer != PlayerSide.None )
                                    {
                                        return new WaitState(WaitReason.Click, clickPlayer);
                                    }

                                    PlayerSide discardPlayer = GetDiscardPlayer();
                                    if( discardPlayer != PlayerSide.None )
                                    {
                                        return new WaitState(WaitReason.Discard, discardPlayer);
                                    }

                                    // No player input is needed, so the caller may call Update
                                    // again.
                                    return null;
                            }
                        }
                    }
            }

        }
        
        #endregion
        
        #region CONVENIENCE COMMANDS

        public void StartMatch()
        {
            // The Match starts at its default state, and Update moves it through setup, mulligans
            // and the first corp turn.
            Match match = new Match();
            PushStateMachine(match);
        }

        public void JackOut()
        {
            // Clears the pending decision before EndRun, which tears the run down to its
            // close-windows step.
            Run run = GetCurrentStateMachine<Run>();
            run.AwaitingJackOutDecision = false;
            EndRun();
        }

        /// <summary>
        /// Only clears the jack-out flag. The run's step state is unchanged, so the next Update
        /// carries the run on from where it paused.
        /// </summary>
        public void ContinueRun()
        {
            Run run = GetCurrentStateMachine<Run>();
            run.AwaitingJackOutDecision = false;
        }
        
        public void StartRun(Server target, AbilityActivation abilitySource = null)
        {
            // Current and initial target both start as the chosen server. Later effects may change
            // CurrentTarget, while InitialTarget keeps the original.
            Run run = new Run();
            run.AbilitySource = abilitySource;
            run.CurrentTarget = target;
            run.InitialTarget = target;
            run.Timestamp = mGameState.GetNextTimestamp();
            PushStateMachine(run);
        }
        
        /// <summary>
        /// index counts into the ice's final subroutine list, the same order GetBrokenSubroutines
        /// reports. Breaking the same subroutine twice fails the assertion. The broken trigger
        /// waits for the next checkpoint.
        /// </summary>
        public void BreakSubroutine( int index, RulesEffect effectSource )
        {
            Encounter encounter = GetTopmostStateMachineOfType<Encounter>();
            Ability subroutine = encounter.EncounteredIce.GetFinalSubroutines()[index];
            Asserts.True(!encounter.BrokenSubroutines.Contains(subroutine), "This subroutine is already broken");
            encounter.BrokenSubroutines.Add(subroutine);
            FireTrigger(new TriggerParameters()
            {
                TriggerType =  EventTrigger.OnSubroutineBroken,
                EffectSource = effectSource,
                SubjectCard = encounter.EncounteredIce,
                SubjectAbility = subroutine
            });
        }

        /// <summary>
        /// When a breach exists, it is marked as accessing a single card and records the card
        /// before the access is pushed. Without a breach, the access is simply pushed. The AI
        /// stream sees the card's position after the push.
        /// </summary>
        public void BeginCardAccess(IndividualCardAccess cardAccess)
        {
            Breach breach = GetTopmostStateMachineOfType<Breach>();
            if( breach != null )
            {
                breach.State = BreachState.AccessingSingleCard;
                breach.AccessCard(cardAccess.Card);
            }
            PushStateMachine(cardAccess);
            mGameSession.AiKnowledgeEventStreams?.CardSeen(cardAccess.Card, cardAccess.Card.Zone, cardAccess.Card.Server, cardAccess.Card.GetIndexInZone());
        }

        /// <summary>
        /// The breach starts in its default state. Update then fires the breach trigger, reveals
        /// Archives when needed and begins card choices.
        /// </summary>
        public void BreachServer(Server server, Run sourceRun, bool includeRoot)
        {
            Breach breach = new Breach();
            breach.Server = server;
            breach.SourceRun = sourceRun;
            breach.IncludeRoot = includeRoot;
            PushStateMachine(breach);
        }
        

        public void AccessActionChosen()
        {
            // Clearing the flag lets Update move the topmost access from choosing an action to its
            // final checkpoint and pop.
            IndividualCardAccess ica = GetTopmostStateMachineOfType<IndividualCardAccess>();
            ica.AwaitingChoice = false;
        }
        
        /// <summary>
        /// Removes the topmost access wherever it sits in the stack, skipping its remaining states
        /// and its AI access-ended notice, and then checkpoints.
        /// </summary>
        public void ForceEndAccess()
        {
            //Stop access using the "return to nest" action
            IndividualCardAccess cardAccess = GetTopmostStateMachineOfType<IndividualCardAccess>();
            Asserts.True(cardAccess != null, "Tried to end access when no access was occurring");
            RemoveStateMachine(cardAccess);
            Checkpoint();
        }

        public void EndGame(PlayerSide winningPlayer, MatchEndReason reason)
        {
            // Logs the result and records the reason, then removes every machine above the Match
            // without running any cleanup. The Match becomes Ended with its winner, and later
            // checks of GetMatchState cut short checkpoints, effect activation and payment.
            mGameSession.PlayerLog.GameEnd(winningPlayer, reason);
            GetTopmostStateMachineOfType<Match>().MatchEndReason = reason;
            while( !(mStateStack.Last() is Match) )
            {
                mStateStack.RemoveAt(mStateStack.Count - 1);
            }
            GetCurrentStateMachine<Match>().State = MatchState.Ended;
            GetCurrentStateMachine<Match>().Winner = winningPlayer;
        }
        
        /// <summary>
        /// Handles ice leaving play while it is being approached or encountered. It drops the
        /// topmost paid-ability window, aborts the encounter if that ice was encountered, and jumps
        /// the run to passing ice.
        /// </summary>
        public void CleanUpEncounterOrApproachDueToUninstall( CardInstance cardBeingUninstalled )
        {
            CardInstance encounteredIce = GetEncounteredIce();
            CardInstance approachedIce = GetApproachedIce();

            Asserts.True( encounteredIce == cardBeingUninstalled || approachedIce == cardBeingUninstalled, "Should only be calling this on ice that is being approached or encountered");
            
            PaidAbilityWindow pwm = GetTopmostStateMachineOfType<PaidAbilityWindow>();
            RemoveStateMachine(pwm);
            if( encounteredIce == cardBeingUninstalled )
            {
                AbortEncounter();
            }
            AdvanceRunToMovementPhase();
        }

        /// <summary>
        /// Puts the runner at the outermost position of a server and restarts the run there. Runs
        /// that are already successful or ending are left alone. Waiting makes the next Update
        /// execute the new current step instead of advancing past it.
        /// </summary>
        public void MoveRunnerToOutermostPosition( Server server )
        {
            Run run = GetTopmostStateMachineOfType<Run>();
            if( run == null )
            {
                return;
            }

            if( run.GetPhase() == RunPhase.Success || run.GetPhase() == RunPhase.RunEnds )
            {
                //Move Runner to outermost position when the run is already successful is a no-op
                return;
            }
            
            run.CurrentTarget = server;
            if( run.CurrentTarget.Ice.Any() )
            {
                // Example: a server with two ice sets the count to 2, so the next approach targets
                // Ice[1].
                mGameState.IceRemainingInRun = run.CurrentTarget.Ice.Count;
                //We should probably find and use a less-hacky approach to this elsewhere
                run.StepState = Run.RunStepState.Waiting;
                run.CurrentStep = RunState.ApproachIce_Trigger_ApproachIce;
            }
            else
            {
                mGameState.IceRemainingInRun = 0;
                run.StepState = Run.RunStepState.Waiting;
                run.CurrentStep = RunState.Movement_PaidAbility1;
            }
        }
        
        /**
         * I'm not 100% sold on this, since other "Move" effects act differently, but given the game state
         * we literally can't move Ice if we're approaching or encountering it, everything else works the same
         */
        public void FollowMovedEncounteredIce()
        {
            // Keeps the runner on the moved ice. The new count is the ice's index plus one, so ice
            // moved to index 0 of another server leaves one ice remaining there. First() throws if
            // the ice is in no server.
            Encounter encounter = GetTopmostStateMachineOfType<Encounter>();
            CardInstance ice = encounter.EncounteredIce;
            Server server = mGameState.Servers.First(s => s.Ice.Contains(ice));
            int iceIndex = server.Ice.IndexOf(ice);
            mGameState.IceRemainingInRun = iceIndex + 1;
            GetTopmostStateMachineOfType<Run>().CurrentTarget = server;
        }

        //Intended for external abilities like Archived Memories &c. 
        public void SetRunTarget(Server newTarget)
        {
            // Changes only the target server. IceRemainingInRun and the current step stay as they
            // are.
            GetTopmostStateMachineOfType<Run>().CurrentTarget = newTarget;
        }

        public void ReplaceBreach()
        {
            // Single() requires exactly one imminent breach effect. Removing it stops the breach
            // while the rest of that instruction's effects still resolve.
            RulesEffect toRemove = GetImminentEffects().Single(e => e is BreachServerEffect);
            RemoveImminentEffect(toRemove);
        }
        
        #endregion
        
        #region Stack Manipulation 

        private void PrintIndented(string str)
        {
            if( mLogStackChangesToConsole )
            {
                Console.WriteLine( new string(' ', mStateStack.Count * 4) + str );
            }
        }

        /// <summary>
        /// Every push goes through here, so each machine gets the session for its diagnostics and
        /// is logged before it becomes the top entry.
        /// </summary>
        private void PushStateMachine(RulesStateMachine stateMachine)
        {
            stateMachine.GameSessionForDiagnostics = mGameSession;
            PrintIndented($"--> {stateMachine}");
            mStateStack.Add(stateMachine);
        }

        /// <summary>
        /// The type check guards against popping a machine that some other flow pushed above the
        /// one expected.
        /// </summary>
        private void PopStateMachine<T>()
        {
            Asserts.True(mStateStack.Last() is T, $"Expected to pop type {typeof(T)} off stack, but found {mStateStack.Last().GetType()} instead" );
            string popString = $"<-- {mStateStack.Last()}";
            mStateStack.RemoveAt(mStateStack.Count - 1);
            PrintIndented(popString);
        }
        
        /// <summary>
        /// Removes by position rather than from the top. EndRun and CleanUpRun use it while walking
        /// down the stack.
        /// </summary>
        private void RemoveStateMachineAtIndex(int index)
        {
            // Only used for multi-layer unwind
            string popString = $"<-- {mStateStack.Last()}";
            mStateStack.RemoveAt(index);
            PrintIndented(popString);
        }

        /// <summary>
        /// List.Remove finds the machine by reference anywhere in the stack, not just at the top,
        /// and does nothing if it is absent.
        /// </summary>
        private void RemoveStateMachine(RulesStateMachine stateMachine)
        {
            string popString = $"<-- {mStateStack.Last()}";
            mStateStack.Remove(stateMachine);
            PrintIndented(popString);
        }

        /// <summary>
        /// Searches from the top down, so nested machines of the same type resolve to the innermost
        /// one. It returns null when no machine of type T exists.
        /// </summary>
        private T GetTopmostStateMachineOfType<T>() where T : RulesStateMachine
        {
            for( int i = mStateStack.Count - 1; i >= 0; i-- )
            {
                if( mStateStack[i] is T stateMachine )
                {
                    return stateMachine;
                }
            }

            return null;
        }

        /// <summary>
        /// Asserts that the top entry is a T and returns that entry cast to T. Callers use this
        /// where the flow guarantees what is on top.
        /// </summary>
        private T GetCurrentStateMachine<T>() where T : RulesStateMachine
        {
            RulesStateMachine last = mStateStack.LastOrDefault();
            Asserts.True(last != null, "Top state machine should not be null");
            Asserts.True(last is T, $"Top state machine should be of type {typeof(T)}");
            return last as T;
        }

        /// <summary>
        /// Applies state-based rules and then opens a reaction window for every trigger fired since
        /// the last checkpoint. It returns true only when it pushed that window, so callers such as
        /// the paid-ability window know they must wait for it before continuing.
        /// </summary>
        public bool Checkpoint()
        {
            bool retVal = false;
            
            PrintIndented("chk");
            
            mGameState.CleanupExpiredExtendedStates();

            // Two separate passes make every subroutine change land before any card spawns its
            // state-based triggers.
            foreach( CardInstance card in mGameState.AllCardInstances )
            {
                if( card.IsActive )
                {
                    card.CardRules.DoHackySubroutineModification(card);
                }
            }
            
            foreach (CardInstance card in mGameState.AllCardInstances)
            {
                if (card.IsActive)
                {
                    card.CardRules.SpawnStateBasedTriggers(card);
                }
            }
            
            // Example: current A is already in play and current B was just played, so the list is
            // [A, B]. B is removed from the list and A is trashed. With only the agenda flag set,
            // the single current in play is trashed.
            if (TrashCurrentDueToAgendaScoreOrSteal || NewCurrent != null)
            {
                List<CardInstance> currentsInPlay = mGameState.AllCardInstances.Where(c =>
                    c.Zone == CardInstanceZoneType.EventOpPlayZone && c.Info.SubTypes.Contains(Subtype.Current)).ToList();

                if( NewCurrent != null )
                {
                    Asserts.True( !TrashCurrentDueToAgendaScoreOrSteal );
                    Asserts.True( currentsInPlay.Contains( NewCurrent ) );
                    currentsInPlay.Remove(NewCurrent);
                    NewCurrent = null;
                }

                // Cleared whether or not a current was found, so a scored agenda with no current
                // in play leaves no leftover request.
                TrashCurrentDueToAgendaScoreOrSteal = false;
                
                Asserts.True((currentsInPlay.Count <= 1));
                if( currentsInPlay.Count > 0 )
                {
                    mRulesInterface.TrashCardsDirect(new List<CardInstance>() { currentsInPlay.Single() }, 
                        null,
                        TrashReason.CurrentExpired);
                }
            }

            foreach (CardInstance ci in mGameState.AllCardInstances)
            {
                // Walks backwards so RemoveAt does not skip the next state effect.
                for (int i = ci.StateEffects.Count - 1; i >= 0; i--)
                {
                    if (ci.StateEffects[i].StateBasedExpirationFunc != null)
                    {
                        AbilityInvocationData ai = new AbilityInvocationData(mGameState, this)
                        {
                            SourceCard = ci, SourceAbility = ci.StateEffects[i].AbilityActivationSource.Ability
                        }; 
                        if (ci.StateEffects[i].StateBasedExpirationFunc.Invoke(ai))
                        {
                            ci.StateEffects.RemoveAt(i);
                            mGameSession.GameState.MarkStateEffectDirty();
                        }
                    }
                }
            }
            
            // The queue is swapped here. Triggers fired by the current trash and the expirations
            // above join this checkpoint's window. Triggers fired by the host trashing and server
            // removal below go into the fresh list for a later checkpoint.
            List<AbilityActivation> waitingTriggers = mWaitingTriggers;
            mWaitingTriggers = new List<AbilityActivation>();

            foreach( AbilityActivation wt in waitingTriggers )
            {
                PrintIndented($"Trigger Pending: {wt}");
            }
            // The corp is checked first, so if both sides reach their totals at once, the corp
            // wins.
            if( mGameState.CorpScore >= mGameState.GetWinningTotal(PlayerSide.Corporation) )
            {
                EndGame(PlayerSide.Corporation, MatchEndReason.CorpWinViaAgendaPoints);
            }
            else if( mGameState.RunnerScore >= mGameState.GetWinningTotal(PlayerSide.Runner) )
            {
                EndGame(PlayerSide.Runner, MatchEndReason.RunnerWinViaAgendaPoints);
            }
            
            //This is the quickest way out, since these are called after a lot of effects
            if( GetMatchState() == MatchState.Ended )
            {
                return false;
            }

            // Illegal children are collected before any are trashed, so host lists are not changed
            // while they are being walked.
            List<CardInstance> illegallyHosted = new List<CardInstance>();
            // illegal hosting SBA
            foreach (CardInstance ci in mGameState.AllCardInstances)
            {
                if (ci.IsInPlayArea())
                {
                    foreach (CardInstance child in ci.HostChildren)
                    {
                        if( !mGameState.IsValidHostRelationship(child, ci) )
                        {
                            illegallyHosted.Add(child);
                        }
                    }
                }
            }
            foreach( CardInstance illegal in illegallyHosted )
            {
                PrintIndented($"Trashing {illegal} due to illegal hosting");
            }
            mRulesInterface.TrashCardsDirect(illegallyHosted, null, TrashReason.IllegalHost);
            
            // Walks backwards because empty servers are removed from the list as it goes.
            for( int i = mGameState.RemoteServers.Count - 1; i >= 0; i-- )
            {
                RemoteServer rs = mGameState.RemoteServers[i];
                if (rs.Root.Count == 0 && rs.Ice.Count == 0)
                {
                    //Servers with nothing in them are removed. We need to be careful of ones with pending installs, but we
                    //assume the costs have already been paid at this point to interrupt these from happening
                    bool destroyIllegally = true;
                    ActionProcedure actionProcedure = GetActiveActionProcedure();
                    // An empty remote server that a pending corp install is aiming at is kept,
                    // because the install will fill it.
                    if (actionProcedure != null && actionProcedure.PendingAction != null && 
                        actionProcedure.PendingAction.Type == PlayerActionType.InstallCorp && actionProcedure.PendingAction.Server == rs)
                    {
                        destroyIllegally = false;
                    }

                    if (destroyIllegally)
                    {
                        mGameState.RemoteServers.Remove(rs);
                        rs.Destroyed = true;
                        Run run = GetTopmostStateMachineOfType<Run>();
                        if (run != null && run.CurrentTarget == rs)
                        {
                            // If a paid-ability window sits above the run, ending now would tear
                            // it out from under its own resolution. The flag makes the Run's own
                            // Update end the run later. Otherwise the run ends immediately.
                            int runIndex = mStateStack.IndexOf(run);
                            if (mStateStack.Skip(runIndex).Any(s => s is PaidAbilityWindow))
                            {
                                run.EndOnNextUpdateBecauseServerIsDestroyed = true;
                            }
                            else
                            {
                                mGameSession.PlayerLog.RunEndedByServerDestruction();
                                EndRun();
                            }

                        }
                    }
                }
            }
            
            
            if( waitingTriggers.Count > 0 )
            {
                // The window starts with the active player and a pending checkpoint, so its first
                // Update checkpoints again before any trigger is picked.
                ReactionWindow rw = new ReactionWindow(GetActivePlayer(), waitingTriggers);
                rw.NeedsCheckpoint = true;
                PushStateMachine(rw);
                retVal = true;
            }
            
            return retVal;
        }

        #endregion
        
        #region RUN Logic

        /// <summary>
        /// Carries out one run step. The current ice is Ice[IceRemainingInRun - 1] when that index
        /// is valid, and null when no ice remains. Steps without a case here, such as the early
        /// run-end steps, do nothing but still pass through an Executing and a Checkpoint update.
        /// </summary>
        private void ExecuteRunStep( RunState step )
        {
            Run run = GetCurrentStateMachine<Run>();
            CardInstance ice = null;
            int firstIce = mGameState.IceRemainingInRun;
            if( run.CurrentTarget.Ice.Count >= firstIce && firstIce > 0 )
            {
                ice = run.CurrentTarget.Ice[firstIce - 1];
            }
            
            switch( step )
            {
                case RunState.Initiation_Announce:
                {
                    // Bad-publicity credits are granted when the run is announced, and CleanUpRun
                    // sets them back to zero.
                    mGameState.RunnerBadPublicityCredits = mGameState.GetTotalBadPublicity();
                    FireTrigger( EventTrigger.OnRunBegin, run );
                    mGameState.TurnHistory.AddRunStartRecord(run, run.CurrentTarget);
                    break;
                }
                case RunState.Initiation_PaidAbility:
                {
                    // The ice count is set here, after the initiation triggers, so effects at
                    // announcement can still change the target before approach begins at the
                    // outermost ice.
                    mGameState.IceRemainingInRun = run.CurrentTarget.Ice.Count;
                    CreatePaidAbilityTimingWindow();
                    break;
                }
                case RunState.ApproachIce_Trigger_ApproachIce:
                {
                    // The ice's own approach ability fires directly, and other cards hear the
                    // general approach event.
                    FireDirectTrigger( ice, EventTrigger.OnApproached );
                    FireTrigger( EventTrigger.OnOtherApproached, ice );
                    break;
                }
                case RunState.ApproachIce_Window_RezIce:
                {
                    CreatePaidAbilityTimingWindow();
                    break;
                }
                case RunState.RunnerEncountersIce:
                {
                    BeginEncounter(ice);
                    break;
                }
                case RunState.Movement_Trigger_PassIce:
                {
                    // Ice is null when the server had no ice and initiation went straight to
                    // passing ice.
                    if( ice != null )
                    {
                        FireTrigger( EventTrigger.OnIcePassed, ice );
                        mGameState.TurnHistory.AddIcePassedRecord(ice);
                    }

                    // At one or zero ice remaining, this pass (or the absence of ice) means every
                    // ice has been passed.
                    if( mGameState.IceRemainingInRun <= 1 )
                    {
                        FireTrigger(EventTrigger.OnAllIcePassed, run);
                    }

                    break;
                }
                case RunState.Movement_PaidAbility1:
                {
                    CreatePaidAbilityTimingWindow();
                    break;
                }
                case RunState.Movement_JackOut:
                {
                    // Sets only the flag. GetWaitState then asks the runner, and JackOut or
                    // ContinueRun answers.
                    run.AwaitingJackOutDecision = true;
                    break;
                }
                case RunState.Movement_MoveToNextPosition:
                {
                    // Never goes below zero, so an iceless server stays at 0 and the next step
                    // goes to approaching the server.
                    if( mGameState.IceRemainingInRun > 0 )
                    {
                        mGameState.IceRemainingInRun--;
                    }
                    break;
                }
                case RunState.Movement_PaidAbility2:
                {
                    CreatePaidAbilityTimingWindow();
                    break;
                }
                case RunState.Movement_Trigger_ApproachServer:
                {
                    FireTrigger(EventTrigger.OnServerApproached, run);
                    mGameState.TurnHistory.AddServerApproachedRecord(run, run.CurrentTarget);
                    break;
                }
                
                // ReachedServer is set before the success check, so CleanUpRun will not mark this
                // run unsuccessful even if success cannot be declared here.
                case RunState.Success_DeclareSuccessfulRun:
                {
                    //Successful run should occur here.
                    //It should also be possible to gain a successful run state at any time, but this is not checked in the
                    //base engine because we have no effects that can do that. Yet. The exception is that it should be possible to become successful
                    //during a non-paid window, like a forced use.
                    run.ReachedServer = true;
                    if( mGameState.CanRunBeDeclaredSuccessful(run) )
                    {
                        run.SuccessState = RunSuccessState.Successful;
                        FireTrigger(EventTrigger.OnSuccessfulRun, run);
                        mGameState.TurnHistory.AddRunSuccessStateRecord(run, run.CurrentTarget, run.SuccessState);
                    }
                    break;
                }
                case RunState.Success_Breach:
                {
                    // Breaching goes through a game-invoked effect, so interrupts and replacements
                    // (see ReplaceBreach) can act on it before it happens.
                    CreateGameInvokedEffects(new BreachServerEffect(run.CurrentTarget, run, true));
                    break;
                }                
                case RunState.RunEnds_Complete:
                {
                    // CleanUpRun removes the Run itself, so this is the step after which the run
                    // no longer exists.
                    CleanUpRun();
                    break;
                }
            }
        }
        
        /// <summary>
        /// Picks the step after currentStep. The ice position is computed the same way as in
        /// ExecuteRunStep.
        /// </summary>
        private RunState GetNextRunStep( RunState currentStep )
        {
            Run run = GetCurrentStateMachine<Run>();
            CardInstance ice = null;
            int firstIce = mGameState.IceRemainingInRun;
            if( run.CurrentTarget.Ice.Count >= firstIce && firstIce > 0 )
            {
                ice = run.CurrentTarget.Ice[firstIce - 1];
            }
            
            switch( currentStep )
            {
                case RunState.Initiation_Announce:
                    return RunState.Initiation_PaidAbility;
                    
                case RunState.Initiation_PaidAbility:
                    // With no ice, initiation goes straight to passing ice, where null ice only
                    // fires the all-ice-passed event.
                    if( run.CurrentTarget.Ice.Any() )
                    {
                        return RunState.ApproachIce_Trigger_ApproachIce;
                    }
                    else
                    {
                        return RunState.Movement_Trigger_PassIce;
                    }
                case RunState.ApproachIce_Trigger_ApproachIce:
                    return RunState.ApproachIce_Window_RezIce;
                case RunState.ApproachIce_Window_RezIce:
                    // Only rezzed ice is encountered. Unrezzed ice is passed after the rez window.
                    if( ice.CardState == CardState.Rezzed )
                    {
                        return RunState.RunnerEncountersIce;
                    }
                    else
                    {
                        return RunState.Movement_Trigger_PassIce;
                    }
                case RunState.RunnerEncountersIce:
                    return RunState.Movement_Trigger_PassIce;
                case RunState.Movement_Trigger_PassIce:
                    return RunState.Movement_PaidAbility1;
                case RunState.Movement_PaidAbility1:
                    return RunState.Movement_JackOut;
                case RunState.Movement_JackOut:
                    return RunState.Movement_MoveToNextPosition;
                case RunState.Movement_MoveToNextPosition:
                    return RunState.Movement_PaidAbility2;
                case RunState.Movement_PaidAbility2:
                    // Loops back to approach while ice remains. The count was lowered in the
                    // movement step just before.
                    if( mGameState.IceRemainingInRun > 0 )
                    {
                        return RunState.ApproachIce_Trigger_ApproachIce;
                    }
                    else
                    {
                        return RunState.Movement_Trigger_ApproachServer;
                    }
                case RunState.Movement_Trigger_ApproachServer:
                    return RunState.Success_DeclareSuccessfulRun; 
                case RunState.Success_DeclareSuccessfulRun:
                    return RunState.Success_Breach;
                case RunState.Success_Breach:
                    return RunState.RunEnds_CloseWindows;
                // A replaced breach ends the run the same way a normal breach does.
                case RunState.Success_BreachReplacement: 
                    return RunState.RunEnds_CloseWindows;
                case RunState.RunEnds_CloseWindows:
                    return RunState.RunEnds_LoseUnspentBadPubCredits;
                case RunState.RunEnds_LoseUnspentBadPubCredits:
                    return RunState.RunEnds_UnsuccessfulIfNecessary;
                case RunState.RunEnds_UnsuccessfulIfNecessary:
                    return RunState.RunEnds_Complete;
                case RunState.RunEnds_Complete:
                    return RunState.None;
                default:
                    // Any step without a successor, None included, throws.
                    throw new Exception();
            }

        }

        /// <summary>
        /// Advances the top machine by one step. Other code calls this repeatedly between checks of
        /// GetWaitState. After the step, every reaction window on the stack drops triggers whose
        /// abilities have stopped being active.
        /// </summary>
        public void Update()
        {
            RulesStateMachine top = mStateStack.Last();
            if( top is Match match )
            {
                switch( match.State )
                {
                    case MatchState.StartOfTheGame:
                        // Both identities run their pre-game setup and both hands are drawn before
                        // the corp's mulligan state.
                        mGameState.CorpId.CardRules.DoPregameSetup(mGameState.CorpId);
                        mGameState.RunnerId.CardRules.DoPregameSetup(mGameState.RunnerId);
                        mRulesInterface.DrawStartingHand(PlayerSide.Corporation);
                        mRulesInterface.DrawStartingHand(PlayerSide.Runner);
                        match.State = MatchState.NEW_CorpMulligan;
                        break;
                    case MatchState.BeforeFirstCorpTurn:
                        // The first corp turn is pushed once the runner's mulligan is submitted,
                        // which sets BeforeFirstCorpTurn.
                        PushStateMachine(new Turn(PlayerSide.Corporation));
                        match.State = MatchState.InProgress;
                        break;
                }
            }
            else if( top is Turn turn )
            {
                switch( turn.State )
                {
                    case TurnState.CorpTurnInitialize:
                        mGameState.TurnNumber++;
                        mGameSession.PlayerLog.TurnStart(PlayerSide.Corporation, mGameState.TurnNumber);
                        mGameState.CorpClicksSpent = 0;
                        mGameState.CorpClicksLost = 0;
                        // Example: a modifier of -1 gives the corp two clicks this turn. The
                        // modifier is reset, so it applies to one turn only.
                        mGameState.CorpClickPool = 3 + mGameState.CorpModifyAllottedClicksNextTurn;
                        mGameState.CorpModifyAllottedClicksNextTurn = 0;
                        // Each turn state pushes a window and moves to the next state in one call,
                        // so the turn continues once that window pops.
                        CreatePaidAbilityTimingWindow();
                        turn.State = TurnState.CorpPreTurnBeginsWindow;
                        break;
                    case TurnState.CorpPreTurnBeginsWindow:
                    {
                        foreach( CardInstance card in mGameState.AllCardInstances )
                        {
                            if( card.IsActive && card.Info.Side == PlayerSide.Corporation && card.CardRules.MaxRecurringCredits(card) > 0 )
                            {
                                // Math.Max refills recurring credits up to the maximum but never
                                // removes extra. A card with a maximum of 2 and 0 credits goes to
                                // 2, while one holding 3 keeps 3.
                                card.Credits = Math.Max(card.CardRules.MaxRecurringCredits(card), card.Credits);
                            }
                        }
                        FireTrigger(EventTrigger.OnCorpTurnBegin);
                        // Lockdowns in the play zone expire at the start of the corp turn.
                        List<CardInstance> lockdowns = mGameState.AllCardInstances.Where(c =>
                            c.Zone == CardInstanceZoneType.EventOpPlayZone && c.Info.SubTypes.Contains(Subtype.Lockdown)).ToList();
                        mRulesInterface.TrashCardsDirect(lockdowns, null, TrashReason.LockdownExpired);
                        Checkpoint();
                        turn.State = TurnState.CorpTurnBeginsCheckpoint;
                        break;
                    }
                    case TurnState.CorpTurnBeginsCheckpoint:
                        // The mandatory draw goes through a game-invoked effect, so it can be
                        // interrupted or replaced.
                        CreateGameInvokedEffects(new DrawCardsEffect(PlayerSide.Corporation, 1));
                        Checkpoint();
                        turn.State = TurnState.CorpDrawCheckpoint;
                        break;
                    case TurnState.CorpDrawCheckpoint:
                        CreatePaidAbilityTimingWindow();
                        turn.State = TurnState.CorpActionPhaseTimingWindow;
                        break;
                    case TurnState.CorpActionPhaseTimingWindow:
                        // Each action is an ActionWindow. When that window pops, CorpAction opens
                        // a paid-ability window and comes back here, until no clicks remain.
                        if( mGameState.GetRemainingClicks(PlayerSide.Corporation) > 0 )
                        {
                            PushStateMachine(new ActionWindow());
                            turn.State = TurnState.CorpAction;
                        }
                        else
                        {
                            FireTrigger(EventTrigger.OnCorpActionPhaseEnd);
                            Checkpoint();
                            turn.State = TurnState.CorpEndActionPhaseCheckpoint;
                        }
                        break;
                    case TurnState.CorpAction:
                        CreatePaidAbilityTimingWindow();
                        turn.State = TurnState.CorpActionPhaseTimingWindow;
                        break;
                    case TurnState.CorpEndActionPhaseCheckpoint:
                        if( SkipDiscard )
                        {
                            CreatePaidAbilityTimingWindow();
                            turn.State = TurnState.CorpPreEndOfTurnWindow;
                            SkipDiscard = false;
                        }
                        else
                        {
                            turn.State = TurnState.CorpDiscardAndCheckpoint;
                        }
                        break;
                    case TurnState.CorpDiscardAndCheckpoint:
                    {
                        // Over the hand limit, the turn stays in this state with AwaitingDiscard
                        // set. DiscardMade clears the flag and the next Update checks the hand
                        // again.
                        if( mGameState.IsOverHandLimit(PlayerSide.Corporation) )
                        {
                            turn.AwaitingDiscard = true;
                            break;
                        }
                        // Cards discarded this turn come from the turn history's discard records.
                        List<CardInstance> discarded = mGameState.TurnHistory.OfType<DiscardEOTRecord>().Select(r => r.Card).ToList();
                        if( discarded.Any() )
                        {
                            FireTrigger(EventTrigger.OnDiscardToHandSize, PlayerSide.Corporation, discarded);
                            Checkpoint();
                        }
                        CreatePaidAbilityTimingWindow();
                        turn.State = TurnState.CorpPreEndOfTurnWindow;
                        break;
                    }
                    case TurnState.CorpPreEndOfTurnWindow:
                        // Unspent clicks count as spent at end of turn, so the spent total equals
                        // the turn's final click count.
                        if( mGameState.CorpClicksSpent != mGameState.GetFinalClickCount(PlayerSide.Corporation) )
                        {
                            mGameState.CorpClicksSpent += mGameState.GetRemainingClicks(PlayerSide.Corporation);
                        }
                        FireTrigger(EventTrigger.OnCorpTurnEnd);
                        Checkpoint();
                        turn.State = TurnState.CorpEndOfTurnCheckpoint;
                        break;
                    case TurnState.CorpEndOfTurnCheckpoint:
                        // End-of-turn cleanup expires run-scoped and turn-scoped effects and
                        // shifts history to the last turn. The turn is then replaced with the
                        // other player's turn.
                        mGameState.UpdateNextTurnScopedStates(PlayerSide.Corporation);
                        mGameState.RemoveScopedStates(RulesScope.Run);
                        mGameState.RemoveScopedStates(RulesScope.Turn);
                        mGameState.RemoveScopedTriggers(RulesScope.Turn);
                        mGameState.MoveRecordsToLastTurn();
                        mGameSession.GameState.MarkedServer = null;
                        mGameSession.PlayerLog.TurnEnd(PlayerSide.Corporation, mGameState.TurnNumber);
                        PopStateMachine<Turn>();
                        PushStateMachine(new Turn(PlayerSide.Runner));
                        break;
                    case TurnState.RunnerTurnInitialize:
                        mGameState.TurnNumber++;
                        mGameSession.PlayerLog.TurnStart(PlayerSide.Runner, mGameState.TurnNumber);
                        mGameState.RunnerClicksSpent = 0;
                        mGameState.RunnerClicksLost = 0;
                        // The runner's base is four clicks, with the same one-turn modifier the
                        // corp uses.
                        mGameState.RunnerClickPool = 4 + mGameState.RunnerModifyAllottedClicksNextTurn;
                        mGameState.RunnerModifyAllottedClicksNextTurn = 0;
                        CreatePaidAbilityTimingWindow();
                        turn.State = TurnState.RunnerPreTurnBeginsWindow;
                        break;
                    case TurnState.RunnerPreTurnBeginsWindow:
                        foreach( CardInstance card in mGameState.AllCardInstances )
                        {
                            if( card.IsActive && card.Info.Side == PlayerSide.Runner && card.CardRules.MaxRecurringCredits(card) > 0 )
                            {
                                card.Credits = Math.Max(card.CardRules.MaxRecurringCredits(card), card.Credits);
                            }
                        }
                        FireTrigger(EventTrigger.OnRunnerTurnBegin);
                        CreatePaidAbilityTimingWindow();
                        turn.State = TurnState.RunnerActionPhaseTimingWindow;
                        break;
                    case TurnState.RunnerTurnBegins:
                        turn.State = TurnState.RunnerActionPhaseTimingWindow;
                        break;
                    case TurnState.RunnerActionPhaseTimingWindow:
                        if( mGameState.GetRemainingClicks(PlayerSide.Runner) > 0 )
                        {
                            PushStateMachine(new ActionWindow());
                            turn.State = TurnState.RunnerAction;
                        }
                        else
                        {
                            FireTrigger(EventTrigger.OnRunnerActionPhaseEnd);
                            Checkpoint();
                            turn.State = TurnState.RunnerEndActionPhaseCheckpoint;
                        }
                        break;
                    case TurnState.RunnerAction:
                        CreatePaidAbilityTimingWindow();
                        turn.State = TurnState.RunnerActionPhaseTimingWindow;
                        break;
                    case TurnState.RunnerEndActionPhaseCheckpoint:
                        if( SkipDiscard )
                        {
                            CreatePaidAbilityTimingWindow();
                            turn.State = TurnState.RunnerPreEndOfTurnWindow;
                            SkipDiscard = false;
                        }
                        else
                        {
                            turn.State = TurnState.RunnerDiscard;
                        }
                        break;
                    case TurnState.RunnerDiscard:
                    {
                        // A negative maximum hand size flatlines the runner at the discard step,
                        // before any discard is asked for.
                        if( mGameState.GetMaxHandSize(PlayerSide.Runner) < 0 )
                        {
                            EndGame(PlayerSide.Corporation, MatchEndReason.CorpWinViaFlatline);
                            break;
                        }
                        if( mGameState.IsOverHandLimit(PlayerSide.Runner) )
                        {
                            turn.AwaitingDiscard = true;
                            break;
                        }
                        List<CardInstance> discarded = mGameState.TurnHistory.OfType<DiscardEOTRecord>().Select(r => r.Card).ToList();
                        if( discarded.Any() )
                        {
                            FireTrigger(EventTrigger.OnDiscardToHandSize, PlayerSide.Runner, discarded);
                            Checkpoint();
                        }
                        CreatePaidAbilityTimingWindow();
                        turn.State = TurnState.RunnerPreEndOfTurnWindow;
                        break;
                    }
                    case TurnState.RunnerPreEndOfTurnWindow:
                        if( mGameState.RunnerClicksSpent != mGameState.GetFinalClickCount(PlayerSide.Runner) )
                        {
                            mGameState.RunnerClicksSpent += mGameState.GetRemainingClicks(PlayerSide.Runner);
                        }
                        FireTrigger(EventTrigger.OnRunnerTurnEnd);
                        Checkpoint();
                        turn.State = TurnState.RunnerEndOfTurn;
                        break;
                    case TurnState.RunnerEndOfTurn:
                        mGameState.UpdateNextTurnScopedStates(PlayerSide.Runner);
                        mGameState.RemoveScopedStates(RulesScope.Run);
                        mGameState.RemoveScopedStates(RulesScope.Turn);
                        mGameState.RemoveScopedTriggers(RulesScope.Turn);
                        mGameState.MoveRecordsToLastTurn();
                        mGameSession.GameState.MarkedServer = null;
                        mGameSession.PlayerLog.TurnEnd(PlayerSide.Runner, mGameState.TurnNumber);
                        PopStateMachine<Turn>();
                        PushStateMachine(new Turn(PlayerSide.Corporation));
                        break;
                }
            }
            else if( top is PaidAbilityWindow paw )
            {
                if( paw.NeedsCheckpoint )
                {
                    // Checkpoint's result tells whether it pushed a reaction window. If it did,
                    // the flag stays true, and the window waits until that reaction window is
                    // done.
                    paw.NeedsCheckpoint = Checkpoint();
                }
                if( !paw.NeedsCheckpoint )
                {
                    // A window with no destination state simply pops. Otherwise the window steps
                    // its own state forward.
                    if( paw.DestinationState == default )
                    {
                        PopStateMachine<PaidAbilityWindow>();
                    }
                    else
                    {
                        paw.Step();
                    }
                }
            }
            else if( top is ExecutionContext executionContext )
            {
                UpdateExecutionContext(executionContext);
            }
            else if( top is ActionWindow actionWindow )
            {
                // The action window pops only after ActionTaken marks it. The action-finished
                // trigger waits for the next checkpoint.
                if( actionWindow.ActionTaken )
                {
                    PopStateMachine<ActionWindow>();
                    FireTrigger(EventTrigger.OnActionFinished, GetActivePlayer());
                    mGameSession.GameState.TurnHistory.AddActionFinishedRecord();
                }
            }
            else if( top is ReactionWindow reactionWindow )
            {
                // The order matters. Inactive triggers are dropped, then any pending checkpoint
                // runs, then a window with no priority player pops, and only after that is a
                // trigger picked.
                reactionWindow.DestroyTriggersFromInactiveAbilities();
                if( reactionWindow.NeedsCheckpoint )
                {
                    reactionWindow.NeedsCheckpoint = false;
                    Checkpoint();
                }
                else if( reactionWindow.NeedsPostSubroutineCheckpoint )
                {
                    reactionWindow.NeedsPostSubroutineCheckpoint = false;
                    Checkpoint();
                }
                else if( reactionWindow.GetPriorityPlayer() == PlayerSide.None )
                {
                    PopStateMachine<ReactionWindow>();
                }
                else
                {
                    Asserts.True(reactionWindow.GetAllInstances().Count > 0, "We should always have instances here");
                    List<AbilityActivation> instances;
                    if( reactionWindow.IsSubroutineWindow )
                    {
                        // A subroutine window resolves every remaining subroutine in list order,
                        // whoever holds priority.
                        instances = reactionWindow.GetAllInstances();
                    }
                    else
                    {
                        instances = reactionWindow.GetActivatableInstancesForPriorityPlayer();
                    }

                    if( instances.Count == 0 )
                    {
                        // No activatable trigger for the priority player hands priority on.
                        reactionWindow.PassPriority();
                    }
                    else
                    {
                        Asserts.True(CanAutomaticallyPickFirstTrigger(reactionWindow, instances), "We should only be in this update if auto pick is possible");
                        AbilityActivation nextInstance = instances[0];
                        reactionWindow.RemoveInstance(nextInstance);
                        // GetWaitState has already stopped for any choice a player must make, so
                        // here the first instance is taken from the window and starts resolving.
                        ElevateTrigger(nextInstance);
                        if( reactionWindow.IsSubroutineWindow )
                        {
                            // After each subroutine resolves, a checkpoint runs before the next
                            // one is elevated.
                            reactionWindow.NeedsPostSubroutineCheckpoint = true;
                        }
                    }
                }
            }
            else if( top is InterruptWindow interruptWindow )
            {
                // The outer loop only reaches this branch with exactly one mandatory pending
                // trigger (see GetWaitState), so Single() holds.
                AbilityActivation trigger = interruptWindow.PendingTriggers.Single();
                interruptWindow.PendingTriggers.Remove(trigger);
                List<RulesEffect> imminentEffects = GetImminentEffects() ?? new List<RulesEffect>();
                // A trigger with no relevance function always resolves. One whose effects no
                // longer matter closes the window instead.
                if( trigger.Ability.AbilityRelevanceFunc == null || trigger.Ability.AbilityRelevanceFunc(trigger.Data, imminentEffects) )
                {
                    ElevateTrigger(trigger);
                }
                else
                {
                    PopStateMachine<InterruptWindow>();
                }
            }
            else if( top is Run run )
            {
                // The run moves through three step states. Checkpoint chooses and executes the
                // next step, Waiting executes the current step again, and Executing runs a
                // checkpoint. A normal step therefore costs two Updates: execute, then checkpoint.
                if( run.EndOnNextUpdateBecauseServerIsDestroyed )
                {
                    run.EndOnNextUpdateBecauseServerIsDestroyed = false;
                    mGameSession.PlayerLog.RunEndedByServerDestruction();
                    EndRun();
                }
                else if( run.StepState == Run.RunStepState.Checkpoint )
                {
                    run.CurrentStep = GetNextRunStep(run.CurrentStep);
                    run.StepState = Run.RunStepState.Executing;
                    ExecuteRunStep(run.CurrentStep);
                }
                else if( run.StepState == Run.RunStepState.Waiting )
                {
                    run.StepState = Run.RunStepState.Executing;
                    ExecuteRunStep(run.CurrentStep);
                }
                else if( run.StepState == Run.RunStepState.Executing )
                {
                    run.StepState = Run.RunStepState.Checkpoint;
                    Checkpoint();
                }
            }
            else if( top is Encounter encounter )
            {
                switch( encounter.State )
                {
                    // BeginEncounter fires the encounter triggers before pushing. This first pass
                    // checkpoints them into a reaction window, and the next pass opens the
                    // paid-ability window.
                    case EncounterState.EncounterIceTrigger:
                        if( encounter.NeedsCheckpoint )
                        {
                            Checkpoint();
                            encounter.NeedsCheckpoint = false;
                        }
                        else
                        {
                            CreatePaidAbilityTimingWindow();
                            encounter.State = EncounterState.EncounteredIcePaidAbility;
                        }
                        break;
                    case EncounterState.EncounteredIcePaidAbility:
                    {
                        // Builds one corp-controlled activation per unbroken final subroutine,
                        // keeping its position as SubroutineIndex. The window pushed here resolves
                        // them in order.
                        List<Ability> subroutines = encounter.EncounteredIce.GetFinalSubroutines();
                        List<AbilityActivation> unbroken = new List<AbilityActivation>();
                        for( int i = 0; i < subroutines.Count; i++ )
                        {
                            if( !encounter.BrokenSubroutines.Contains(subroutines[i]) )
                            {
                                unbroken.Add(new AbilityActivation()
                                {
                                    Ability = subroutines[i],
                                    Controller = PlayerSide.Corporation,
                                    AbilityActivationId = mGameState.GetNextId(),
                                    Data = new AbilityInvocationData(mGameState, this) { SourceAbility = subroutines[i], SourceCard = encounter.EncounteredIce },
                                    SubroutineIndex = i
                                });
                            }
                        }
                        ReactionWindow subroutineWindow = new ReactionWindow(PlayerSide.Runner, unbroken);
                        subroutineWindow.IsSubroutineWindow = true;
                        PushStateMachine(subroutineWindow);
                        encounter.State = EncounterState.ResolveUnbrokenSubroutines;
                        break;
                    }
                    case EncounterState.ResolveUnbrokenSubroutines:
                        // Runs after the subroutine window has popped, ending the encounter and
                        // checkpointing the end-of-encounter triggers.
                        EndEncounterCleanup();
                        Checkpoint();
                        break;
                }
            }
            else if( top is Breach breach )
            {
                switch( breach.State )
                {
                    case BreachState.None:
                        FireTrigger(new TriggerParameters()
                        {
                            TriggerType = EventTrigger.OnBreach,
                            SubjectServer = breach.Server,
                            SubjectRun = breach.SourceRun
                        });
                        if( breach.Server == mGameState.Archives )
                        {
                            // The face-down list is taken before every Archives card is turned
                            // face up, so the trigger names only the cards this breach revealed.
                            List<CardInstance> faceDownCards = mGameState.Archives.Discard.Where(ci => ci.CardState == CardState.FaceDown).ToList();
                            foreach( CardInstance archivesCard in mGameState.Archives.Discard )
                            {
                                archivesCard.SetCardState(CardState.FaceUp);
                                mGameSession.AiKnowledgeEventStreams?.CardSeen(archivesCard, CardInstanceZoneType.Archives, archivesCard.Server, archivesCard.GetIndexInZone());
                            }
                            if( faceDownCards.Count > 0 )
                            {
                                FireTrigger(new TriggerParameters()
                                {
                                    TriggerType = EventTrigger.OnCardsTurnedFaceUp,
                                    SubjectCardList = faceDownCards
                                });
                            }
                        }
                        Checkpoint();
                        breach.State = BreachState.WhenBreachCheckpoint;
                        break;
                    case BreachState.WhenBreachCheckpoint:
                        // The access limit is computed after the when-breach checkpoint, so
                        // effects from those triggers are counted.
                        breach.RandomAccessLimit = mGameState.CalculateHQorRnDNonRootAccessLimit(breach.Server);
                        mGameState.TurnHistory.AddBreachRecord(GetRunServer());
                        // A breach with nothing to access ends at once. Otherwise the runner
                        // chooses a card, and BeginCardAccess moves the breach to
                        // AccessingSingleCard.
                        if( !IsAccessFinished() )
                        {
                            breach.State = BreachState.ChooseCard;
                        }
                        else
                        {
                            EndBreach();
                        }
                        break;
                    case BreachState.AccessingSingleCard:
                        if( !IsAccessFinished() )
                        {
                            breach.State = BreachState.ChooseCard;
                        }
                        else
                        {
                            EndBreach();
                        }
                        break;
                }
            }
            else if( top is IndividualCardAccess cardAccess )
            {
                switch( cardAccess.State )
                {
                    case IndividualAccessState.None:
                        FireDirectTrigger(cardAccess.Card, EventTrigger.OnAccessed);
                        FireTrigger(EventTrigger.OnOtherAccessed, cardAccess.Card);
                        mGameState.TurnHistory.AddCardAccessedRecord(cardAccess.Card);
                        Checkpoint();
                        cardAccess.State = IndividualAccessState.WhenAccessIndividualCheckpoint;
                        break;
                    case IndividualAccessState.WhenAccessIndividualCheckpoint:
                        // The wait lasts until AccessActionChosen clears AwaitingChoice. Update
                        // does not run the ChooseAction state while GetWaitState still reports the
                        // pending choice.
                        cardAccess.AwaitingChoice = true;
                        cardAccess.State = IndividualAccessState.ChooseAction;
                        break;
                    case IndividualAccessState.ChooseAction:
                        Checkpoint();
                        cardAccess.State = IndividualAccessState.ChooseActionCheckpoint;
                        break;
                    case IndividualAccessState.ChooseActionCheckpoint:
                        // The access pops here, and the breach below it decides whether more cards
                        // remain.
                        PopStateMachine<IndividualCardAccess>();
                        mGameSession.AiKnowledgeEventStreams?.AccessEnded(cardAccess.Card);
                        break;
                }
            }
            else if( top is ActionProcedure actionProcedure )
            {
                // An event or operation moves from cost payment, to FinalizePlayEventOrOp (which
                // sets EventOrOpCheckpoint), to Resolving. In Resolving, each Update starts one
                // play ability in its own execution context, and once none remain the card is
                // disposed of.
                if( actionProcedure.PendingAction?.Type == PlayerActionType.PlayEventOrOp )
                {
                    CardInstance playedCard = actionProcedure.PendingAction.Card1;
                    if( actionProcedure.ActionProcedureState == ActionProcedureState.EventOrOpCheckpoint )
                    {
                        actionProcedure.ActionProcedureState = ActionProcedureState.Resolving;
                    }
                    else if( actionProcedure.ActionProcedureState == ActionProcedureState.Resolving )
                    {
                        if( actionProcedure.PendingPlayAbilities.Any() )
                        {
                            Ability playAbility = actionProcedure.PendingPlayAbilities.First();
                            actionProcedure.PendingPlayAbilities.RemoveAt(0);
                            // A play ability that is not active at the moment its turn comes is
                            // skipped without resolving.
                            if( IsAbilityActive(playedCard, playAbility) )
                            {
                                AbilityInvocationData playData = new AbilityInvocationData(mGameSession.GameState, mGameSession.TimingEngine)
                                {
                                    SourceCard = playedCard, SourceAbility = playAbility, PrechosenTarget = actionProcedure.PendingPrechosenTarget,
                                    PlayedFromZone = actionProcedure.PlayedFromZone, X = X
                                };
                                mGameSession.TimingEngine.CreatePlayAbilityActivationInstance(playAbility, playData);
                            }
                        }
                        else
                        {
                            Asserts.NotNull(playedCard);
                            bool inPlayZone = playedCard.Zone == CardInstanceZoneType.EventOpPlayZone;
                            // Lockdowns and currents stay in the play zone after resolving. Other
                            // cards still in the play zone are trashed.
                            bool staysInPlay = playedCard.Info.SubTypes.Contains(Subtype.Lockdown) || playedCard.Info.SubTypes.Contains(Subtype.Current);
                            if( actionProcedure.PendingAction.RemoveFromGameAfterResolvingEventOrOp )
                            {
                                // Operations go to the corp exile and anything else to the runner
                                // exile.
                                CardInstanceZoneType exileZone = playedCard.Info.Type == CardType.Operation
                                    ? CardInstanceZoneType.CorpExile
                                    : CardInstanceZoneType.RunnerExile;
                                mRulesInterface.MoveCardWithSideEffects(playedCard, playedCard, exileZone, CardMoveType.Move, null, 0, null, false, null);
                            }
                            else if( inPlayZone && !staysInPlay )
                            {
                                mRulesInterface.TrashCardsDirect(new List<CardInstance>() { playedCard }, null, TrashReason.EventOrOpFinished);
                            }

                            // EndActionPhase removes every machine above the Turn, this procedure
                            // included, so the Remove below finds nothing in that case.
                            if( playedCard.GetFinalSubtypes().Contains(Subtype.Terminal) )
                            {
                                EndActionPhase();
                            }
                            mStateStack.Remove(top);
                            X = 0;
                        }
                    }
                    else
                    {
                        Asserts.True(actionProcedure.ActionProcedureState == ActionProcedureState.CostsPaidCheckpoint);
                        FinalizePlayEventOrOp();
                    }
                }
                else
                {
                    Asserts.True(actionProcedure.ActionProcedureState == ActionProcedureState.CostsPaidCheckpoint);
                    CompletePendingAction();
                    // Removes this procedure by reference. After FinalizeRun it is no longer the
                    // top entry, because the new Run sits above it.
                    mStateStack.Remove(top);
                    X = 0;
                }
            }

            // Pruning runs over every reaction window, not just the top one, so stale triggers
            // deeper in the stack are dropped too.
            foreach( RulesStateMachine stateMachine in mStateStack )
            {
                if( stateMachine is ReactionWindow window )
                {
                    window.DestroyTriggersFromInactiveAbilities();
                }
            }
        }

        public void PassPriority()
        {
            // Does nothing unless a paid-ability window is on top.
            PaidAbilityWindow paw = mStateStack.Last() as PaidAbilityWindow;
            paw?.PassPriority();
        }

        public void PassPreventionWindow()
        {
            InterruptWindow window = GetCurrentStateMachine<InterruptWindow>();
            // The priority player may pass only when none of their relevant pending triggers is
            // mandatory.
            Asserts.True(window.PendingTriggers.Where(pt => pt.Controller == window.PriorityPlayer && pt.Ability.AbilityRelevanceFunc(pt.Data, GetImminentEffects()) ).All(instance => instance.Optional), 
                "Passing with mandatory triggers remaining");

            // Passing drops every trigger the priority player controls. The active player passes
            // first and priority moves to the opponent. When the opponent passes, the window pops.
            window.PendingTriggers.RemoveAll( pt => pt.Controller == window.PriorityPlayer );

            if( window.PriorityPlayer == GetActivePlayer() )
            {
                window.PriorityPlayer = window.PriorityPlayer.GetOpponent();
            }
            // If we didn't do a check on abilities that don't work with the pending effects, this would be the wrong way to exit the loop
            // Deciding to pass three times should always mean there's nothing to fire. Probably good
            else
            {
                PopStateMachine<InterruptWindow>();
            }
        }
        
        /// <summary>
        /// Lets a rez, score or free activation start from an open action window without using up
        /// an action. The action window is popped, the turn is put back into its timing window, and
        /// a paid-ability window is pushed with the active player holding open priority.
        /// </summary>
        public void HandleConvenientActionStart( AvailableAction action )
        {
            PopStateMachine<ActionWindow>();
            Asserts.True(action.Type == PlayerActionType.Rez || action.Type == PlayerActionType.Score || action.Type == PlayerActionType.Activate);
            Turn turn = GetCurrentStateMachine<Turn>();
            if( turn.State == TurnState.RunnerAction )
            {
                turn.State = TurnState.RunnerActionPhaseTimingWindow;
            }else if( turn.State == TurnState.CorpAction )
            {
                turn.State = TurnState.CorpActionPhaseTimingWindow;
            }
            else
            {
                Asserts.Unreachable();
            }
            
            CreatePaidAbilityTimingWindow();
            PaidAbilityWindow paw = GetCurrentStateMachine<PaidAbilityWindow>();
            paw.State = PriorityState.ActiveOpen;
        }

        public void RefreshTimingWindow()
        {
            // Skipped while any interrupt window is on the stack. Otherwise the topmost
            // paid-ability window is asked to refresh.
            if( GetTopmostStateMachineOfType<InterruptWindow>() == null )
            {
                PaidAbilityWindow paw = GetTopmostStateMachineOfType<PaidAbilityWindow>();
                paw?.RefreshTimingWindow();
            }
        }

        public void PickNextAbilityToResolve(int choice)
        {
            
            if( mStateStack.Last() is ReactionWindow rw)
            {
                // A choice of -1 passes priority in a reaction window. Any other value must match
                // an activatable instance's AbilityActivationId, or First() throws.
                if (choice == -1)
                {
                    rw.PassPriority();
                }
                else
                {
                    AbilityActivation instance = rw.GetActivatableInstancesForPriorityPlayer()
                        .First(instance => instance.AbilityActivationId == choice);
                    rw.RemoveInstance(instance);
                    ElevateTrigger(instance);
                }
            }else if( mStateStack.Last() is InterruptWindow iw)
            {
                // Interrupt triggers are picked by id from the whole pending list, without an
                // activatable filter.
                AbilityActivation instance =
                    iw.PendingTriggers.First(instance => instance.AbilityActivationId == choice);
                iw.PendingTriggers.Remove(instance);
                ElevateTrigger(instance);
            }
            else
            {
                Asserts.Fail("Should either have a reaction or interrupt window when picking triggers");
            }
        }
        
        public void ActionTaken()
        {
            // Marks the topmost action window even when other machines sit above it, so Update
            // pops that window once it is on top again.
            ActionWindow aw = GetTopmostStateMachineOfType<ActionWindow>();
            aw.ActionTaken = true;
        }

        public void MulliganChoiceSubmitted()
        {
            // The corp submits first and then the runner. The runner's submission fires the
            // before-first-corp-turn trigger and lets Update push the first turn.
            Match match = GetCurrentStateMachine<Match>();
            if (match.State == MatchState.NEW_CorpMulligan)
            {
                match.State = MatchState.NEW_RunnerMulligan;
            }else if (match.State == MatchState.NEW_RunnerMulligan)
            {
                FireTrigger(EventTrigger.OnBeforeFirstCorpTurn);
                match.State = MatchState.BeforeFirstCorpTurn;
            }
        }

        public void DiscardMade()
        {
            // Clearing the flag makes Update check the hand limit again on its next discard-step
            // pass.
            Turn turn = GetCurrentStateMachine<Turn>();
            turn.AwaitingDiscard = false;
        }


        private void CreatePaidAbilityTimingWindow()
        {
            PaidAbilityWindow paw = new PaidAbilityWindow();
            PushStateMachine(paw);
        }

        public void BeginEncounter(CardInstance ice)
        {
            // The encounter triggers fire before the Encounter exists, and its NeedsCheckpoint
            // flag makes the first Update checkpoint them.
            FireDirectTrigger(ice, EventTrigger.OnEncounter);
            FireTrigger(EventTrigger.OnOtherEncountered, ice);
            Encounter encounter = new Encounter();
            encounter.SourceRun = GetTopmostStateMachineOfType<Run>();
            encounter.EncounteredIce = ice;
            encounter.State = EncounterState.EncounterIceTrigger;
            encounter.NeedsCheckpoint = true;
            PushStateMachine(encounter);
            mGameSession.AiKnowledgeEventStreams?.CardSeen(ice, ice.Zone, ice.Server, ice.GetIndexInZone());
            mGameState.TurnHistory.AddIceEncounteredRecord(ice, encounter);
        }

        /// <summary>
        /// Ends the topmost encounter early. During the trigger state, the topmost reaction window
        /// is removed. During subroutine resolution, only a subroutine window is removed. After
        /// that, the usual end-of-encounter cleanup runs.
        /// </summary>
        public void AbortEncounter()
        {
            Encounter encounter = GetTopmostStateMachineOfType<Encounter>();
            if( encounter.State == EncounterState.EncounterIceTrigger )
            {
                ReactionWindow rw = GetTopmostStateMachineOfType<ReactionWindow>();
                RemoveStateMachine(rw);
            }

            if( encounter.State == EncounterState.ResolveUnbrokenSubroutines )
            {
                ReactionWindow rw = GetTopmostStateMachineOfType<ReactionWindow>();
                if( rw != null )
                {
                    Asserts.True(rw.IsSubroutineWindow);
                    RemoveStateMachine(rw);
                }
            }
            EndEncounterCleanup();
        }

        public void AdvanceRunToMovementPhase()
        {
            Run run = GetTopmostStateMachineOfType<Run>();
            // Waiting makes the next Run update execute the pass-ice step itself instead of
            // advancing past it.
            run.StepState = Run.RunStepState.Waiting;
            run.CurrentStep = RunState.Movement_Trigger_PassIce;
        }

        ///Encounter Ice and paid ability windows
        private void EndEncounterCleanup()
        {
            // The end-of-encounter triggers are queued before encounter-scoped triggers and states
            // are removed, so they wait in mWaitingTriggers for the next checkpoint.
            CardInstance encounteredIce = GetTopmostStateMachineOfType<Encounter>().EncounteredIce;
            FireTrigger(EventTrigger.OnOtherEncounterEnded, encounteredIce);
            FireDirectTrigger(encounteredIce, EventTrigger.OnEncounterEnd);
            //Continuing the Run doesn't end these encounters, but these individual encounters are over
            mGameState.RemoveScopedTriggers(RulesScope.Encounter);
            mGameState.RemoveScopedStates(RulesScope.Encounter);
            RemoveStateMachine(GetTopmostStateMachineOfType<Encounter>());
        }

        private void EndBreach()
        {
            // Fires the breach-end trigger, removes the breach wherever it is, then drops
            // breach-scoped effects and tells the AI stream which cards were accessed.
            Breach breach = GetTopmostStateMachineOfType<Breach>();
            Asserts.True(breach != null);
            FireTrigger(new TriggerParameters()
            {
                TriggerType = EventTrigger.OnBreachEnd,
                SubjectServer = breach.Server
            });
            RemoveStateMachine(breach);
            mGameState.RemoveScopedTriggers(RulesScope.Breach);
            mGameState.RemoveScopedStates(RulesScope.Breach);
            mGameSession.AiKnowledgeEventStreams?.BreachEnded(breach.GetAllAccessedCards());
        }

        public void EndRun()
        {
            // Every encounter is ended first, so the stack walk below never meets one.
            while( GetTopmostStateMachineOfType<Encounter>() != null )
            {
                EndEncounterCleanup();
            }

            // Cleanly end a run in progress
            // Finish any precursor states
            // When we hit a Run state machine, we can begin to wind down the success state at our convenience
            int index = mStateStack.Count - 1;
            while( true )
            {
                // Walks down from the top to the Run. Paid windows and subroutine windows are
                // removed and breaches are ended. Execution contexts, action procedures and other
                // reaction windows are left for their own flows to finish. Anything else fails the
                // assertion.
                RulesStateMachine cur = mStateStack[index];
                if( cur is PaidAbilityWindow )
                {
                    RemoveStateMachineAtIndex(index);
                }else if( cur is ReactionWindow rw )
                {
                    if( rw.IsSubroutineWindow )
                    {
                        RemoveStateMachineAtIndex(index);
                    }
                }
                else if( cur is Run ) { break;}
                else if( cur is ExecutionContext ) 
                {
                    //Currently this only happens in discord, and is when some effect clauses get removed via lag protection
                    //Just letting that cook to be removed by either the lag progression logic -- or the turn of another run access action 
                    //we may need to handle that here if we allow paid abilities to run parallel to resolving instructions in the future
                } 
                else if( cur is Breach )
                {
                    EndBreach();
                }else if( cur is ActionProcedure )
                {
                    //ActionProcedures are formed when paying install costs, and these continuation options don't make sense anymore
                    //So no-op
                }
                else
                {
                    Asserts.Fail($"Unexpected State machine while tearing down run: {cur.GetType().Name}");
                }

                index--;
            }
            
            Run run = GetTopmostStateMachineOfType<Run>();
            // The run restarts at close-windows in Waiting state, so the following Updates run the
            // run-end steps, with CleanUpRun last.
            run.StepState = Run.RunStepState.Waiting;
            run.CurrentStep = RunState.RunEnds_CloseWindows;
        }
        
        public void CleanUpRun()
        {
            // Final teardown, called from the run-complete step. Ice count and bad-publicity
            // credits are reset, the Run is removed, and run-end triggers fire.
            Run run = GetTopmostStateMachineOfType<Run>();
            mGameState.IceRemainingInRun = 0;
            mGameState.RunnerBadPublicityCredits = 0;

            int index = mStateStack.Count - 1;
            while( true )
            {
                // Walks down to the Run and removes only the Run. Subroutine windows and breaches
                // should be gone by now, and their presence fails an assertion.
                RulesStateMachine cur = mStateStack[index];
                if( cur is ReactionWindow rw )
                {
                    if( rw.IsSubroutineWindow )
                    {
                        //This would be sign that something is wrong
                        Asserts.Fail("This should already be gone");
                    }
                }
                else if( cur is Run ) { RemoveStateMachineAtIndex(index); break;}
                else if( cur is ExecutionContext ) 
                {
                    //Currently this only happens in discord, and is when some effect clauses get removed via lag protection
                    //Just letting that cook to be removed by either the lag progression logic -- or the turn of another run access action 
                    //we may need to handle that here if we allow paid abilities to run parallel to resolving instructions in the future
                } 
                else if( cur is Breach )
                {
                   //This would be a sign that something is wrong 
                   Asserts.Fail("This should already be gome");
                }else if( cur is ActionProcedure )
                {
                    //ActionProcedures are formed when paying install costs, and these continuation options don't make sense anymore
                    //So no-op
                }
                else
                {
                    Asserts.Fail($"Unexpected State machine while tearing down run: {cur}");
                }

                index--;
            }


            // A run that never reached the server is unsuccessful. The target check leaves alone a
            // run whose target was cleared.
            if( !run.ReachedServer && run.CurrentTarget != null)
            {
                run.SuccessState = RunSuccessState.Unsuccessful;
                FireTrigger( EventTrigger.OnUnsuccessfulRunEnded, run );
                mGameState.TurnHistory.AddRunSuccessStateRecord(run, run.CurrentTarget, run.SuccessState);
            }

            // A successful run fires its own ending trigger before the general run-ended trigger.
            if( run.SuccessState == RunSuccessState.Successful )
            {
                FireTrigger( EventTrigger.OnSuccessfulRunEnded, run );
            }
            
            mGameState.TurnHistory.AddRunEndRecord( run, run.CurrentTarget, run.SuccessState );
            FireTrigger( EventTrigger.OnRunEnded, run );
            mGameState.RemoveScopedTriggers(RulesScope.Run);
            mGameState.RemoveScopedStates(RulesScope.Run);
            Checkpoint();
            //Top state machine should now be either turn or execution context
        }

        //We could make all ending conditions go this route, instead of putting those conditions
        //into the state itself
        public void EndActionPhase()
        {
            // Everything above the Turn is removed with no cleanup, then a checkpoint runs and the
            // turn jumps to its end-of-action-phase state.
            while( true )
            {
                RulesStateMachine top = mStateStack.Last();
                if( top is Turn )
                {
                    break;
                }

                RemoveStateMachine(top);
            }
            Checkpoint();
            Turn turn = GetCurrentStateMachine<Turn>();
            if( turn.ActivePlayer == PlayerSide.Corporation )
            {
                turn.State = TurnState.CorpEndActionPhaseCheckpoint;
            }
            else
            {
                turn.State = TurnState.RunnerEndActionPhaseCheckpoint;
            }
        }
        
        #endregion

        #region RULES APIS -- EFFECTS

        //Concession is not an element of the rules, but we support it, so here we are
        public void Concede( PlayerSide side )
        {
            // Conceding hands the win to the other side.
            EndGame( side.GetOpponent(), MatchEndReason.Concede );
        }

        public void RtaChosen(AvailableAction rta)
        {
            // Finds the topmost execution context whose innermost instruction still offers
            // resolution-time actions. That instruction's handler runs, then the offer is cleared,
            // and the imminent instruction can then resolve.
            ExecutionContext ec = mStateStack.Last(sm => sm is ExecutionContext context &&
                (context.ContextStack.LastOrDefault() as InstructionContext).ResolutionTimeActions != null) as ExecutionContext;
            ec.GetExecutingInstruction().OnRtaFunc?.Invoke(ec.AbilityActivation.Data, rta);
            ec.GetTopInstructionContext().ResolutionTimeActions = null;
        }

        public void CreatePlayAbilityActivationInstance(Ability playAbility, AbilityInvocationData data)
        {
            // Play abilities are controlled by the side of the played card.
            AbilityActivation activation = new AbilityActivation()
            {
                Ability = playAbility, Data = data, AbilityActivationId = mGameState.GetNextId(), Controller = data.SourceCard.Info.Side
            };
            BeginExecutionContext(activation);
        }

        public void CreatePaidAbilityActivationInstance(Ability paidAbility, AbilityInvocationData data)
        {
            // Paid abilities take their controller from the ability itself, not from a card.
            AbilityActivation activation = new AbilityActivation()
            {
                Ability = paidAbility, Data = data, AbilityActivationId = mGameState.GetNextId(), Controller = paidAbility.Controller
            };
            BeginExecutionContext(activation);
        }

        public void ResolveSubroutine(Ability subroutineAbility, CardInstance cardSource)
        {
            // Subroutines are always controlled by the corp.
            AbilityActivation activation = new AbilityActivation()
            {
                Ability = subroutineAbility, Controller = PlayerSide.Corporation, AbilityActivationId = mGameState.GetNextId(),
                Data = new AbilityInvocationData(mGameState, this) { SourceAbility = subroutineAbility, SourceCard = cardSource }
            };
            BeginExecutionContext(activation);
        }

        public void CreateGameInvokedEffects(RulesEffect effect)
        {
            CreateGameInvokedEffects(new List<RulesEffect>() { effect });
        }

        public void CreateGameInvokedEffects(List<RulesEffect> effects)
        {
            // A pseudo activation with no ability and no controller stands in for the game itself.
            // Game-invoked executions skip instruction lookup and resolve in a single step.
            AbilityActivation pseudoActivation = new AbilityActivation()
            {
                Ability = null, Data = new AbilityInvocationData(mGameState, this), AbilityActivationId = mGameState.GetNextId(), Controller = PlayerSide.None
            };
            BeginExecutionContext(effects, pseudoActivation);
        }

        public void AddInstantReplacementEffect(ReplacementEffect effect)
        {
            // Starts one below the top, so the top entry, which is usually the caller's own
            // execution, is skipped. The replacement is applied to every execution context beneath
            // it.
            for( int i = mStateStack.Count - 2; i >= 0; i-- )
            {
                if( mStateStack[i] is ExecutionContext ec )
                {
                    ApplyInstantReplacementEffect(ec, effect);
                }
            }
        }

        public void SubmitDecisionResponse(DecisionResponse response)
        {
            ExecutionContext ec = GetCurrentStateMachine<ExecutionContext>();
            InstructionContext ic = ec.GetTopInstructionContext();
            // The response is stored under the current decision's name so the ability's later
            // instructions can read it.
            ec.AbilityActivation.Data.DecisionResponses[ic.CurrentDecisionName] = response;
            if( ic.CurrentResolutionTimeChoice.NotificationFunc != null )
            {
                string notification = ic.CurrentResolutionTimeChoice.NotificationFunc(ec.AbilityActivation.Data);
                mGameSession.PlayerLog.CustomNotification(ic.ResolutionTimeActionsPlayer, notification);
            }
            else
            {
                mGameSession.PlayerLog.UnspecifiedDecisionResponse(ic.CurrentDecision, response, ec.AbilityActivation);
            }

            ic.CurrentDecisionName = null;
            ic.CurrentDecision = null;
            ic.CurrentResolutionTimeChoice = null;
            // Clearing the decision first lets AdvanceCurrentInstruction ask the next choice or
            // execute the instruction.
            AdvanceCurrentInstruction();
        }

        public void ChooseToPayNestedCost(int costIndex)
        {
            NestedCostContext ncc = GetCurrentStateMachine<ExecutionContext>().ContextStack.Last() as NestedCostContext;
            Asserts.NotNull(ncc);
            // Marks the decision and loads the chosen option as the pending cost. No action
            // procedure is linked, so PayUntilInput takes its nested-cost path.
            ncc.State = NestedCostPaymentState.ChoseToPay;

            Costs cost = ncc.CalculatedNestedCost.CostOptions[costIndex];
            SetPendingCosts(ref cost, null);
        }

        public void PaidNestedCost()
        {
            ExecutionContext ec = GetCurrentStateMachine<ExecutionContext>();
            NestedCostContext ncc = ec.ContextStack.Last() as NestedCostContext;
            Asserts.NotNull(ncc);
            ncc.State = NestedCostPaymentState.Paid;
            // The if-paid instructions run as a new innermost context. The nested cost context is
            // removed later, once it is on top again in the Paid state.
            if( ncc.Node.IfPaidInstructions != null )
            {
                ec.ContextStack.Add(new InstructionContext(){Instructions = ncc.Node.IfPaidInstructions});
            }
        }
        
        public void DeclineNestedCost()
        {
            ExecutionContext ec = GetCurrentStateMachine<ExecutionContext>();
            NestedCostContext ncc = ec.ContextStack.Last() as NestedCostContext;
            Asserts.NotNull(ncc);
            ncc.State = NestedCostPaymentState.DeclinedToPay;
            if( ncc.Node.IfNotPaidInstructions != null )
            {
                ec.ContextStack.Add(new InstructionContext(){Instructions = ncc.Node.IfNotPaidInstructions});
            }
        }
        
        public void ChooseTargets(List<CardInstance> targets)
        {
            ExecutionContext ec = GetCurrentStateMachine<ExecutionContext>();
            // Records the targets for the current slot, then moves on to the next slot, the
            // choices or execution.
            ec.SubmitTargetsForCurrentInstruction(targets);
            AdvanceCurrentInstruction();
        }
        
        public void PickSearchedCard(CardInstance searchedCard)
        {
            List<CardInstance> searchedCards = GetCurrentStateMachine<ExecutionContext>().AbilityActivation.Data.SearchedCards;
            if( searchedCards == null )
            {
                searchedCards = new List<CardInstance>();
            }

            if (searchedCard != null)
            {
                CardInstanceZoneType preSearchZoneType = searchedCard.Zone;
                int preSearchIndex = searchedCard.GetIndexInZone();
                Server preSearchServer = searchedCard.Server;
                
                searchedCards.Add(searchedCard);
                mRulesInterface.MOVE_CARD_INTERNAL(searchedCard, CardInstanceZoneType.SetAside);
                
                mGameSession.AiKnowledgeEventStreams?.CardMoved(searchedCard, searchedCard, preSearchZoneType, CardInstanceZoneType.SetAside, preSearchIndex, preSearchServer, searchedCard.GetIndexInZone(), null);
            }
            
            // The search ends when null is passed or when the cards found since the baseline reach
            // the maximum. For example, baseline 0 and maximum 1 end after one pick. The searched
            // zone is then shuffled and the search state cleared.
            bool isCompleted = (searchedCard == null) || ((searchedCards.Count - mGameState.SearchParams.SearchBaseline) == mGameState.SearchParams.MaxCardsToFind);
            if (isCompleted)
            {
                mGameSession.RulesInterface.Shuffle(mGameSession.GameState.SearchParams.SearchZone);

                mGameSession.GameState.SearchCardPool = null;
                mGameSession.GameState.SearchParams = null;
            }
        }

        #endregion
        
        #region TREE WALKING

        private void BeginExecutionContext(AbilityActivation abilityActivation)
        {
            // Each state effect may swap in a replacement subroutine, and each sees the result of
            // the previous one, so replacements chain and the last one wins.
            if( abilityActivation.Ability.AbilityType == AbilityType.Subroutine )
            {
                foreach( StateEffect se in mGameState.GetStateEffects() )
                {
                    Ability newAbility = se.GetReplacementSubroutine(abilityActivation.Ability);
                    if( newAbility != null )
                    {
                        abilityActivation.Ability = newAbility;
                    }
                }
            }

            ExecutionContext ec = new ExecutionContext();
            PushStateMachine(ec);
            ec.AbilityActivation = abilityActivation;
            // The activation is set after the push but before any Update, so the first update sees
            // the ability's full instruction list.
            ec.ContextStack.Add(new InstructionContext(){Instructions = abilityActivation.Ability.Instructions});
        }

        // Game invoked effects, like initiating a run with a specific set of cards in hand
        // Though these are sequential clauses, we can execute the first and then go straight to imminent
        // This facilitates these clauses getting their effects replaced, like in the case of NSA Surveillance
        private void BeginExecutionContext(List<RulesEffect> effects, AbilityActivation pseudoActivation)
        {
            // The effects start as already imminent with InstructionIndex -1 and no instruction
            // definitions. Replacements and interrupts are checked at once, before the next Update
            // activates them.
            ExecutionContext ec = new ExecutionContext();
            ec.AbilityActivation = pseudoActivation;
            PushStateMachine(ec);
            ec.ContextStack.Add(new InstructionContext()
            {
                InstructionIndex = -1,
                ImminentEffects = effects.ToList(),
                CurrentInstructionState = InstructionState.Imminent
            });
            foreach (RulesEffect re in ec.GetTopInstructionContext().ImminentEffects)
            {
                re.Initialize(mGameSession, null, pseudoActivation);
            }
            ReplacementAndInterrupts(ec);
        }
        
        private void UpdateExecutionContext( ExecutionContext executionContext )
        {
            // Handles the innermost context. Option, mode, foreach and for contexts each push an
            // instruction context for their next branch or pass, or remove themselves once done.
            // The pushed instruction context is then the innermost, so the update further down
            // already steps it in the same call.
            OptionSelectionContext osc = executionContext.ContextStack.LastOrDefault() as OptionSelectionContext;
            if( osc != null )
            {
                if( osc.HasBeenProcessed )
                {
                    executionContext.ContextStack.Remove(osc);
                }else if( osc.ChoiceIndex != -1 )
                {
                    // The chosen branch is pushed once, and HasBeenProcessed removes the option
                    // context when control returns to it.
                    executionContext.ContextStack.Add(new InstructionContext()
                        { Instructions = osc.Node.Options[osc.ChoiceIndex].Instructions } );
                    osc.HasBeenProcessed = true;
                }
            }
            else
            {
                ModeSelectionContext msc = executionContext.ContextStack.LastOrDefault() as ModeSelectionContext;
                if( msc != null )
                {
                    if( msc.NumResolutionsLeft == 0 )
                    {
                        executionContext.ContextStack.Remove(msc);
                    }else if( msc.ChoiceIndex != -1 )
                    {
                        // Each pick pushes that mode's instructions and records the index, then
                        // resets the pick. The context is removed when no resolutions remain.
                        executionContext.ContextStack.Add(new InstructionContext()
                            { Instructions = msc.Node.Modes[msc.ChoiceIndex].Instructions } );
                        msc.UsedChoiceIndexes.Add(msc.ChoiceIndex);
                        msc.ChoiceIndex = -1;
                        msc.NumResolutionsLeft--;
                    }
                }
                else
                {
                    ForeachLoopContext flc = executionContext.ContextStack.LastOrDefault() as ForeachLoopContext;
                    if( flc != null )
                    {
                        if( flc.NextIndex == flc.CardList.Count )
                        {
                            executionContext.ContextStack.Remove(flc);
                        }
                        else
                        {
                            Asserts.True(flc.NextIndex < flc.CardList.Count);
                            // LoopCard exposes the current element to the loop body. For a list of
                            // two cards, elements 0 and 1 run, then NextIndex equals 2 and the
                            // context removes itself.
                            executionContext.AbilityActivation.Data.LoopCard = flc.CardList[flc.NextIndex];
                            flc.NextIndex++;
                            executionContext.ContextStack.Add(new InstructionContext()
                                { Instructions = flc.Node.Instructions } );
                        }
                    }
                    else
                    {
                        ForLoopContext fc = executionContext.ContextStack.LastOrDefault() as ForLoopContext;
                        if( fc != null )
                        {
                            if( fc.NextIndex == fc.Count )
                            {
                                executionContext.ContextStack.Remove(fc);
                            }
                            else
                            {
                                Asserts.True(fc.NextIndex < fc.Count);
                                // Example: Count 3 pushes the body at NextIndex 0, 1 and 2, then
                                // removes itself when NextIndex reaches 3.
                                fc.NextIndex++;
                                executionContext.ContextStack.Add(new InstructionContext()
                                    { Instructions = fc.Node.Instructions } );
                            }
                        }
                    }
                }
            }

            NestedCostContext ncc = executionContext.ContextStack.LastOrDefault() as NestedCostContext;
            if( ncc != null )
            {
                // Only a finished nested cost can be on top during an update. The other states
                // must be settled by a player call.
                if( ncc.State == NestedCostPaymentState.Paid || ncc.State == NestedCostPaymentState.DeclinedToPay )
                {
                    executionContext.ContextStack.Remove(ncc);
                }else if( ncc.State == NestedCostPaymentState.ChoseToPay )
                {
                    //If we ever make it to this loop indefinitely we need to be here. But this shouldn't be possible given the logic for setting
                    //this state.
                    Asserts.Unreachable();
                }
                else if( ncc.State == NestedCostPaymentState.WaitingForDecision )
                {
                    //This state should go away when we make a decision somewhere else
                    Asserts.Unreachable();
                }
                else
                {
                    Asserts.Unreachable();
                }
            }
            else
            {
                InstructionContext ic = executionContext.ContextStack.LastOrDefault() as InstructionContext;
                if( ic != null )
                {
                    UpdateInstructionContext(ic, executionContext);
                    // A Resolved context is removed, which also happens to an instruction context
                    // whose instruction handed control to a child context.
                    if (ic.CurrentInstructionState == InstructionState.Resolved)
                    {
                        executionContext.ContextStack.Remove(ic);
                    }
                }
            }
            
            // With no contexts left, the ability has finished. A subroutine fires its resolved
            // trigger and writes a history record, the looked-at entries for this activation are
            // removed, and the execution pops.
            if( executionContext.ContextStack.Count == 0 )
            {
                AbilityActivation ai = executionContext.AbilityActivation;
                if( ai != null )
                {
                    if( ai.Ability?.AbilityType == AbilityType.Subroutine )
                    {
                        FireTrigger(new TriggerParameters()
                        {
                            TriggerType = EventTrigger.OnSubroutineResolved
                        });
                        mGameState.TurnHistory.AddSubroutineResolvedRecord(ai.Data.SourceCard, ai.Ability, ai.SubroutineIndex);
                    }
                }
                
                mGameState.RunnerLookedAt.Remove(executionContext.AbilityActivation.AbilityActivationId);
                mGameState.CorpLookedAt.Remove(executionContext.AbilityActivation.AbilityActivationId);
                
                PopStateMachine<ExecutionContext>();
            }
        }
        
        /// <summary>
        /// Moves one instruction through its states: Dormant (conditions, control nodes, targets),
        /// Imminent (effects activate), AwaitingCheckpoint, then Checkpoint, which picks the next
        /// instruction or Resolved.
        /// </summary>
        private void UpdateInstructionContext(
            InstructionContext instructionContext, ExecutionContext ec)
        {
            AbilityActivation abilityActivation = ec.AbilityActivation;
            Asserts.True(ec.AbilityActivation != null);
            InstructionDefinition currentDef = ec.GetExecutingInstruction();
            
            switch (instructionContext.CurrentInstructionState)
            {
                case InstructionState.Dormant:
                    Asserts.True( currentDef != null, "instructions are only null for Game-Invoked effects and those are never in the dormant state");
                    //Trigger conditions are checked here (this is true trigger)
                    if( !currentDef.ConditionFuncs.All(cf => cf(abilityActivation.Data)) )
                    {
                        //To handle a plural failure, we'd have to return the # of instructions affected
                        instructionContext.CurrentInstructionState = InstructionState.AwaitingCheckpoint;
                        return;
                    }
                    
                    // Control nodes push a child context and mark this instruction context
                    // Resolved. UpdateExecutionContext then removes it, and the child context
                    // carries on.
                    if ( currentDef?.OptionSelection != null)
                    {
                        //Should this just be an instruction?
                        ec.ContextStack.Add(new OptionSelectionContext() { Node = currentDef.OptionSelection});
                        instructionContext.CurrentInstructionState = InstructionState.Resolved;
                        return;
                    }

                    if (currentDef?.ModeSelection != null)
                    {
                        ec.ContextStack.Add(new ModeSelectionContext()
                        {
                            Node = currentDef.ModeSelection,
                            NumResolutionsLeft = currentDef.ModeSelection.SelectionCountFunc(ec.AbilityActivation.Data)
                        });
                        instructionContext.CurrentInstructionState = InstructionState.Resolved;
                        return;
                    }

                    if (currentDef?.ForLoop != null)
                    {
                        ec.ContextStack.Add(new ForLoopContext()
                        {
                            Node = currentDef.ForLoop, Count = currentDef.ForLoop.CountFunc(ec.AbilityActivation.Data)
                        });
                        instructionContext.CurrentInstructionState = InstructionState.Resolved;
                        return;
                    }
                    
                    
                    if (currentDef?.ForeachLoop != null)
                    {
                        ec.ContextStack.Add(new ForeachLoopContext()
                        {
                            Node = currentDef.ForeachLoop,
                            CardList =currentDef.ForeachLoop.CollectionFunc(ec.AbilityActivation.Data)
                        });
                        instructionContext.CurrentInstructionState = InstructionState.Resolved;
                        return;
                    }

                    if (currentDef?.NestedCost != null)
                    {
                        NestedCostContext ncc = new NestedCostContext()
                        {
                            Node = currentDef.NestedCost, State = NestedCostPaymentState.WaitingForDecision,
                            CalculatedNestedCost = currentDef.NestedCost.NestedCostGenerator(ec.AbilityActivation.Data)
                        };
                        ec.ContextStack.Add(ncc);
                        instructionContext.CurrentInstructionState = InstructionState.Resolved;
                        
                        // A mandatory nested cost is paid at once when it is payable and declined
                        // otherwise. Either way the player gets no decision.
                        if( currentDef.NestedCost.IsMandatory )
                        {
                            if( mGameState.CanPayCosts(ec.AbilityActivation.Data.SourceCard, ncc.CalculatedNestedCost.CostOptions.Single(), ncc.CalculatedNestedCost.SpendingType,
                                ncc.CalculatedNestedCost.Side, ec.AbilityActivation.Ability, ec.AbilityActivation.Data) )
                            {
                                ChooseToPayNestedCost(0);
                                PayUntilInput();
                            }
                            else
                            {
                                DeclineNestedCost();
                            }
                        }
                        else
                        {
                            // The context second from the top is the instruction context this
                            // nested cost came from.
                            InstructionContext iic = (ec.ContextStack[ec.ContextStack.Count - 2] as InstructionContext);
                            int prevIndex = iic.InstructionIndex;
                            NestedCost cost = ((NestedCostContext) ec.ContextStack.Last()).CalculatedNestedCost;
                        
                            // When the first instruction of an optional trigger is a cost its
                            // controller pays, choosing to trigger already counts as choosing to
                            // pay. Option 0 is then paid at once instead of asking twice.
                            if( prevIndex == 0 && ec.AbilityActivation.Ability.AbilityType == AbilityType.Triggered && 
                                ec.AbilityActivation.Ability.IsOptionalTrigger && cost.Side == ec.AbilityActivation.Controller)
                            {
                                //Jackpot Card-or-Credit Shortcuts
                                //This is implemented as a general ability to promote optional triggers to run their first nested cost
                                //this will have to be checked by more cards going forward

                                Asserts.True(mGameState.CanPayCosts(ec.AbilityActivation.Data.SourceCard,
                                    cost.CostOptions.Single(), cost.SpendingType, cost.Side, ec.AbilityActivation.Ability,
                                    ec.AbilityActivation.Data));
                                ChooseToPayNestedCost(0);
                                PayUntilInput();
                            }
                            
                        }
                        
                        return;
                    }
                    
                    instructionContext.TargetIndex = 0;
                    // An instruction without partial targets is skipped, though it still
                    // checkpoints.
                    if( !currentDef.HasPartialTargets(abilityActivation.Data) )
                    {
                        instructionContext.CurrentInstructionState = InstructionState.AwaitingCheckpoint;
                    }
                    else
                    {
                        instructionContext.RemainingResolutionTimeChoices = currentDef.Choices.ToList();
                        if (currentDef.OnBeginFunc != null)
                        {
                            currentDef.OnBeginFunc(abilityActivation.Data);
                        }

                        // A prechosen target answers only the first instruction's targeting and is
                        // then cleared, so later instructions ask normally.
                        if( instructionContext.InstructionIndex == 0 && ec.AbilityActivation.Data.PrechosenTarget != null)
                        {
                            ChooseTargets( new List<CardInstance>(){ abilityActivation.Data.PrechosenTarget } );
                            ec.AbilityActivation.Data.PrechosenTarget = null;
                        }
                        else
                        {
                            AdvanceCurrentInstruction();
                        }
                    }

                    break;
                
                case InstructionState.AwaitingTargets:
                case InstructionState.AwaitingChoices:
                    // Instructions waiting on targets or choices are never updated, because
                    // GetWaitState stops the loop first.
                    throw new InvalidOperationException("We should never try to be updating the instruction context here. GetWaitState() should always catch it and break out the Update loop");
                
                case InstructionState.Imminent:
                    // If an effect ends the match, the method returns at once, leaving the rest of
                    // the effects and the state untouched.
                    foreach (RulesEffect effect in instructionContext.ImminentEffects)
                    {
                        effect.OnActivate();
                        if (GetMatchState() == MatchState.Ended) 
                            return;
                    }

                    instructionContext.ImminentEffects.Clear();
                    instructionContext.CurrentInstructionState = InstructionState.AwaitingCheckpoint;
                    break;
                
                case InstructionState.AwaitingCheckpoint:
                    // The checkpoint runs unless the instruction suppresses it. Game-invoked
                    // effects, which have no definition, always checkpoint.
                    if (currentDef == null || !currentDef.ShouldSupressCheckpoint)
                        Checkpoint();
                    instructionContext.CurrentInstructionState = InstructionState.Checkpoint;
                    break;
                
                case InstructionState.Checkpoint:
                    if (currentDef == null)
                    {
                        //Game-invoked effects & external abilities will have null definitions, and don't need indexing, since they only have
                        //one "instruction" each
                        Asserts.True( ec.AbilityActivation.Ability == null);
                        instructionContext.CurrentInstructionState = InstructionState.Resolved;
                    }
                    else{
                        // Picks the next instruction. No label or an empty label means the next
                        // index. A matching label jumps to that instruction, and an unknown label
                        // jumps past the end. For example, in a four-instruction list, an unknown
                        // label sets the index to 4 and the context resolves.
                        int nextInstructionIndex = -1;
                        if (currentDef.NextInstructionFunc != null)
                        {
                            string nextInstructionLabel =
                                currentDef.NextInstructionFunc(abilityActivation.Data);
                            if (!String.IsNullOrEmpty(nextInstructionLabel))
                            {
                                int labelIndex = instructionContext.Instructions.FindIndex(i => i.Label == nextInstructionLabel );
                                if (labelIndex == -1)
                                {
                                    // A label that is not in the current instruction set ends this instruction set
                                    nextInstructionIndex = instructionContext.Instructions.Count;
                                }
                                else 
                                {
                                    nextInstructionIndex = labelIndex;
                                }
                            }
                        }
                        if (nextInstructionIndex == -1)
                        {
                            instructionContext.InstructionIndex++;
                        }
                        else
                        {
                            instructionContext.InstructionIndex = nextInstructionIndex;
                        }
                        if (instructionContext.InstructionIndex < instructionContext.Instructions.Count)
                        {
                            instructionContext.CurrentInstructionState = InstructionState.Dormant;
                        }
                        else
                        {
                            Asserts.True( ec.ContextStack.Last() == instructionContext );
                            instructionContext.CurrentInstructionState = InstructionState.Resolved;
                        }
                    }

                    break;
                
                default:
                    return;
            }
        }

        /// <summary>
        /// Called after each target or decision answer. Targets are requested slot by slot until
        /// TargetIndex passes the last generator, then resolution-time choices one at a time, and
        /// finally the instruction executes if it is not yet imminent.
        /// </summary>
        private void AdvanceCurrentInstruction()
        {
            ExecutionContext ec = GetCurrentStateMachine<ExecutionContext>();
            InstructionContext ic = GetCurrentInstructionContextOrNull();
            InstructionDefinition currentDef = ec.GetExecutingInstruction();
            if( currentDef.TargetGenerators != null &&
                ic.TargetIndex < currentDef.TargetGenerators.Length)
            {
                Asserts.True(ic.CurrentInstructionState == InstructionState.Dormant || ic.CurrentInstructionState == InstructionState.AwaitingTargets);
                ic.CurrentInstructionState = InstructionState.AwaitingTargets;
                return;
            }
            
            if( ic.RemainingResolutionTimeChoices.Count > 0 )
            {
                Asserts.True(ic.CurrentInstructionState == InstructionState.Dormant || 
                             ic.CurrentInstructionState == InstructionState.AwaitingTargets ||
                             ic.CurrentInstructionState == InstructionState.AwaitingChoices);
                ResolutionTimeChoice rtc = ic.RemainingResolutionTimeChoices.First();
                DecisionRequest decisionRequest = rtc.ChoiceFunc(ec.AbilityActivation.Data);
                // A simple-option request with every option disabled skips the instruction
                // straight to its checkpoint, without executing it.
                if( decisionRequest is SelectSimpleOptionRequest sso && sso.EnabledOptions.AllFalse() )
                {
                    ic.CurrentInstructionState = InstructionState.AwaitingCheckpoint;
                    return;
                }

                ic.CurrentDecision = decisionRequest;
                ic.CurrentDecisionName = ic.RemainingResolutionTimeChoices[0].ChoiceName;
                ic.CurrentResolutionTimeChoice = rtc;
                ic.RemainingResolutionTimeChoices.RemoveAt(0);
                ic.CurrentInstructionState = InstructionState.AwaitingChoices;
                return;
            }

            // This compares InstructionState values by their declared order, so an instruction
            // that is already imminent or further along is not executed again.
            if( ic.CurrentInstructionState < InstructionState.Imminent )
            {
                ExecuteCurrentInstruction(ic, ec);
            }
        }
        
        private void ExecuteCurrentInstruction( InstructionContext ic, ExecutionContext ec )
        {
            AbilityActivation abilityActivation = ec.AbilityActivation;
            InstructionDefinition currentDef = ic.Instructions[ic.InstructionIndex];
            // An instruction holds either effects or resolution-time actions, never both.
            bool isEffects = currentDef.EffectsFunc != null;
            bool isRta = currentDef.ResolutionTimeActionsFunc != null;
            Asserts.True( !(isEffects && isRta), "Should only have effects OR RTAs in an instruction. Not Both" );
            if (currentDef.EffectsFunc != null)
            {
                foreach (RulesEffect re in currentDef.EffectsFunc(abilityActivation.Data))
                {
                    CardInstance sourceCard = null;
                    // Effects from a delayed trigger are sourced to the card that created the
                    // trigger rather than to the data's source card.
                    if( abilityActivation.Ability.DelayedTriggerCreationData != null )
                    {
                        sourceCard = abilityActivation.Ability.DelayedTriggerCreationData.SourceCard;
                    }
                    else
                    {
                        sourceCard = abilityActivation.Data.SourceCard;
                    }
                    re.Initialize(mGameSession, sourceCard,abilityActivation );
                    ic.ImminentEffects.Add(re);
                }
            }else if( currentDef.ResolutionTimeActionsFunc != null )
            {
                ic.ResolutionTimeActions = currentDef.ResolutionTimeActionsFunc(abilityActivation.Data).ToList();
                ic.ResolutionTimeActionsPlayer = currentDef.ResolutionTimeActionsPlayer;
                ic.ResolutionTimeActionsPrompt = currentDef.ResolutionTimeActionsPrompt;
                // When the definition names no player, the resolution-time actions go to the
                // ability's controller.
                if( ic.ResolutionTimeActionsPlayer == PlayerSide.None )
                {
                    ic.ResolutionTimeActionsPlayer = abilityActivation.Controller;
                }

                //attach the activation to each of these actions for replacement effects and refunds done later
                foreach( AvailableAction rta in ic.ResolutionTimeActions )
                {
                    rta.AbilityActivationSource = abilityActivation;    
                }
            }

            // Effects are marked imminent before replacements and interrupts are checked, so
            // interrupt windows see the final list.
            ic.CurrentInstructionState = InstructionState.Imminent;
            ReplacementAndInterrupts( ec );
        }

        /// <summary>
        /// Runs just before imminent effects activate. Damage modifiers are applied, replacement
        /// effects add extra effects, and an interrupt window is opened when any interrupt could
        /// respond.
        /// </summary>
        private void ReplacementAndInterrupts( ExecutionContext executionContext )
        {
            //We are guaranteed to have a 1-instruction context in here for any triggers on stolen, scored, forfeited cards & all game-invoked effects
            AbilityActivation abilityActivation = executionContext.AbilityActivation;
            InstructionContext ic = executionContext.GetTopInstructionContext();
            
            List<RulesEffect> addedEffects = new List<RulesEffect>();
            foreach( RulesEffect re in ic.ImminentEffects )
            {
                foreach( StateEffect state in mGameState.GetStateEffects() )
                {
                    DamageEffect effect = re as DamageEffect;
                    if( effect != null )
                    {
                        // Each state effect's modifier is added to both expected and actual
                        // damage. For example, 2 damage with two +1 modifiers becomes 4 in both.
                        effect.ExpectedAmount += state.GetDamageModifier(abilityActivation.Data.SourceCard, effect.mType);
                        effect.ActualAmount += state.GetDamageModifier(abilityActivation.Data.SourceCard, effect.mType);
                    }
                }
                foreach( CardInstance repCard in mGameState.ActiveCardInstances )
                {
                    foreach( ReplacementEffect rep in repCard.CardRules.GetReplacementEffects() )
                    {
                        List<RulesEffect> effects;
                        // Effects added by replacements are appended after the loop, so they are
                        // not themselves checked for replacement here.
                        rep.EffectReplacementFunc(rep, re, out effects);

                        if( effects != null )
                        {
                            addedEffects.AddRange(effects);

                            foreach( RulesEffect effect in effects )
                            {
                                effect.Initialize(mGameSession, repCard, null);
                            }
                        }
                    }
                }
            }
            ic.ImminentEffects.AddRange(addedEffects);
            
            bool anyRelevantInterrupts = false;
            List<AbilityActivation> interrupts = new List<AbilityActivation>();

            //As a matter of policy I'm not checking that the card causing the interrupt is still in play
            //Because there's no technical reason to do so - cards that are trashed by Director Haas side swap &
            //floored neuroquarium (or Ash B) still have individual effects that theoretically can count as "the trigger"
            //for interrupts (mainly Awakening Center's ReduceTargetStrengthMST and similar)
            foreach( CardInstance card in mGameState.AllCardInstances )
            {
                foreach( Ability interrupt in card.CardRules.GetTriggeredInterruptAbilities() )
                {
                    if( IsAbilityActive(card, interrupt))
                    {
                        AbilityInvocationData ai = new AbilityInvocationData(mGameState, this)
                            { SourceCard = card, SourceAbility = interrupt };
                        if( interrupt.AbilityRelevanceFunc(ai, ic.ImminentEffects) )
                        {
                            anyRelevantInterrupts = true;
                            AbilityActivation instance = CreateTriggeredAbilityActivationInstance(interrupt, ai);
                            interrupts.Add(instance);
                        }
                    }
                }
            }

            // Delayed interrupts are not checked for activity. Their source card is the card that
            // created them.
            foreach( Ability interrupt in mGameState.DelayedTriggers.Where(t => t.IsInterrupt) )
            {
                AbilityInvocationData ai = new AbilityInvocationData(mGameState, this)
                { SourceCard = interrupt.DelayedTriggerCreationData.SourceCard, SourceAbility =  interrupt, };
                if( interrupt.AbilityRelevanceFunc(ai, ic.ImminentEffects) )
                {
                    anyRelevantInterrupts = true;
                    AbilityActivation instance = CreateTriggeredAbilityActivationInstance(interrupt, ai);
                    interrupts.Add(instance);
                }
            }

            // With no triggered interrupts, one usable paid interrupt is enough to open a window.
            // That window has no pending triggers, so players can still use paid abilities before
            // the effects land.
            if( !anyRelevantInterrupts )
            {
                foreach( CardInstance card in mGameState.AllCardInstances )
                {
                    foreach( Ability interrupt in card.CardRules.GetPaidInterruptAbilities() )
                    {
                        if( IsAbilityActive(card, interrupt) )
                        {
                            AbilityInvocationData ai = new AbilityInvocationData(mGameState, this)
                                { SourceCard = card, SourceAbility = interrupt };
                            bool isRelevant = interrupt.AbilityRelevanceFunc(ai, ic.ImminentEffects);
                            bool conditionsMet = interrupt.MeetsAbilityConditions(ai);

                            Costs costs = mGameSession.GameState.GetModifiedCostForPaidAbility( interrupt,  card );
                            
                            if( interrupt.IsInterrupt && isRelevant && conditionsMet &&
                                mGameSession.GameState.CanPayCosts( card, costs, SpendingType.Use, interrupt.Controller, interrupt, null ) )
                            {
                                anyRelevantInterrupts = true;
                                break;
                            }
                        }
                    }
                    if( anyRelevantInterrupts ) break;
                }
            }

            if( anyRelevantInterrupts )
            {
                InterruptWindow iw = new InterruptWindow();
                iw.ExecutionContext = executionContext;
                iw.PendingTriggers = interrupts;
                // The active player gets priority first. PassPreventionWindow then hands it to the
                // opponent before the window closes.
                iw.PriorityPlayer = GetActivePlayer();
                PushStateMachine(iw);
            }
            else
            {
                PrintIndented("No interrupt abilities available");
            }
        }

        //Apply a replacement with immediate effect
        private void ApplyInstantReplacementEffect( ExecutionContext executionContext, ReplacementEffect replacementEffect )
        {
            // Applies one replacement to an execution's imminent effects right away. It works like
            // the replacement step above, but without damage modifiers, and added effects are
            // sourced to the replacement's own card.
            InstructionContext ic = executionContext.GetTopInstructionContext();
            List<RulesEffect> addedEffects = new List<RulesEffect>();
            foreach( RulesEffect re in ic.ImminentEffects )
            {
                List<RulesEffect> effects;
                replacementEffect.EffectReplacementFunc(replacementEffect, re, out effects);

                if( effects != null )
                {
                    addedEffects.AddRange(effects);

                    foreach( RulesEffect effect in effects )
                    {
                        effect.Initialize(mGameSession, replacementEffect.SourceCard, null);
                    }
                }
            }
            ic.ImminentEffects.AddRange(addedEffects);

        }

        private void ElevateTrigger( AbilityActivation nextInstance )
        {
            // An optional trigger records an ability use, noting whether its card was installed,
            // before it starts resolving.
            if( nextInstance.Ability?.IsOptionalTrigger ?? false )
            {
                bool preTriggerInstalledState = nextInstance.Data.SourceCard.IsInstalled();
                mGameState.TurnHistory.AddAbilityUsedRecord( nextInstance.Data.SourceCard, nextInstance.Ability, preTriggerInstalledState, GetTopRunStructureOrNull() );
            }
            BeginExecutionContext( nextInstance );
        }
        
        #endregion



        #region Trigger Management
        
        public AbilityActivation CreateTriggeredAbilityActivationInstance(Ability triggeredAbility,
            AbilityInvocationData data)
        {
            AbilityActivation instance = new AbilityActivation();
            instance.Ability = triggeredAbility;
            instance.Data = data;
            instance.AbilityActivationId = mGameState.GetNextId();

            // Delayed triggers are controlled by the side of the card that created them, and other
            // triggers by their own source card's side.
            if (triggeredAbility.DelayedTriggerCreationData != null)
            {
                instance.Controller = triggeredAbility.DelayedTriggerCreationData.SourceCard.Info.Side;
            }
            else
            {
                instance.Controller = data.SourceCard.Info.Side;
            }
            
            return instance; 
        }

        public void TryToAddStaticTriggerActivation(Ability ta, AbilityInvocationData data)
        {
            // Builds a list of every trigger already present: in reaction windows, in running
            // executions and in the waiting queue.
            List<AbilityActivation> currentTriggers = new List<AbilityActivation>();

            foreach( RulesStateMachine rsm in mStateStack )
            {
                if( rsm is ReactionWindow rw )
                {
                    List<AbilityActivation> rwInstances = rw.GetAllInstances();
                    currentTriggers.AddRange(rwInstances);
                }
                else if( rsm is ExecutionContext ec )
                {
                    currentTriggers.Add( ec.AbilityActivation );
                }
            }
            
            currentTriggers.AddRange(mWaitingTriggers);

            Asserts.True(currentTriggers.All(existing => existing != null && existing.Data != null));
            
            // A state-based trigger is added only if no matching ability from the same card is
            // present, so repeated checkpoints do not stack copies of it.
            if (
                !currentTriggers.Any(existing =>
                    existing.Data.SourceCard == data.SourceCard && existing.Ability == ta)
                )
            {
                AbilityActivation ai = new AbilityActivation()
                    {Ability = ta, Data = data, Controller = data.SourceCard.Info.Side, AbilityActivationId = mGameState.GetNextId()};
                AddWaitingTrigger(ai);
            }
        }

        private void AddWaitingTrigger(AbilityActivation triggerInstance)
        {
            PrintIndented($"Trigger Occurs: {triggerInstance}");
            mWaitingTriggers.Add(triggerInstance);
        }

        public void FireDirectTrigger(CardInstance card, EventTrigger trigger)
        {
            FireCardTrigger(card, new TriggerParameters(){ TriggerType = trigger } );
        }

        public void FireDirectTrigger(CardInstance card, TriggerParameters triggerParams)
        {
            FireCardTrigger(card, triggerParams );
        }

        private void FireCardTrigger(CardInstance card, TriggerParameters triggerParams)
        {
            // Only final triggered abilities that are active, listening for this trigger type and
            // passing every condition are queued.
            foreach (Ability dta in card.GetFinalTriggeredAbilities())
            {
                if (IsAbilityActive(card, dta) && dta.Triggers.Contains(triggerParams.TriggerType))
                {
                    AbilityInvocationData ai = new AbilityInvocationData( mGameState, this ) { SourceCard = card, SourceAbility = dta, TriggerParameters = triggerParams };
                    if (dta.TriggerConditionFuncs.All(func => func(ai)))
                    {
                        AbilityActivation instance = CreateTriggeredAbilityActivationInstance( dta, ai );
                        AddWaitingTrigger(instance);
                    }
                }
            }
        }
        
        /// <summary>
        /// Used for delayed triggers, which are sourced from their creator card and are not checked
        /// for activity. It returns whether the ability queued, so fire-once triggers can be
        /// removed.
        /// </summary>
        public bool FireAbilityTrigger( Ability dta, TriggerParameters triggerParams )
        {
            bool didFireForParams = false;
            if (dta.Triggers.Contains(triggerParams.TriggerType))
            {
                AbilityInvocationData ai = new AbilityInvocationData( mGameState, this ) 
                    { SourceCard = dta.DelayedTriggerCreationData.SourceCard, SourceAbility = dta, TriggerParameters = triggerParams };
                if (dta.TriggerConditionFuncs.All(func => func(ai)))
                {
                    didFireForParams = true;
                    AbilityActivation instance = CreateTriggeredAbilityActivationInstance( dta, ai );
                    AddWaitingTrigger(instance);
                }
            }
            return didFireForParams;
        }
        
        public void FireTrigger( EventTrigger trigger )
        {
            FireTrigger(trigger,PlayerSide.None, null, null, null );
        }

        public void FireTrigger( EventTrigger trigger, CardInstance card)
        {
            FireTrigger(trigger,PlayerSide.None, card, null, null );
        }

        public void FireTrigger( EventTrigger trigger, PlayerSide player)
        {
            FireTrigger(trigger, player, null, null, null );
        }

        public void FireTrigger( EventTrigger trigger, PlayerSide player, List<CardInstance> cards)
        {
            FireTrigger(trigger,player, null, null, cards );
        }

        public void FireTrigger( EventTrigger trigger, Run run )
        {
            FireTrigger(trigger, PlayerSide.None, null, run, null );
        }

        public void FireTrigger(EventTrigger trigger, PlayerSide player, CardInstance subjectCard, Run run,
            List<CardInstance> subjectCards)
        {
            TriggerParameters triggerParams = new TriggerParameters()
            {
                TriggerType = trigger, EffectSource = null, SubjectCard = subjectCard, SubjectRun = run,
                Player = player, SubjectCardList = subjectCards
            };
            FireTrigger(triggerParams);
        }
        public void FireTrigger(TriggerParameters triggerParams)
        {

            
            // Every card, in or out of play, hears the trigger, and FireCardTrigger filters by
            // activity.
            foreach (CardInstance card in mGameState.AllCardInstances)
            {
                FireCardTrigger(card, triggerParams);
            }

            // Walks backwards because fire-once delayed triggers are removed as soon as they fire.
            for( int i = mGameState.DelayedTriggers.Count - 1; i >= 0; i-- )
            {
                Ability dta = mGameState.DelayedTriggers[i];
                if( FireAbilityTrigger(dta, triggerParams) && dta.DelayedTriggerPersistence == TriggerPersistence.FireOnce )
                {
                    mGameState.DelayedTriggers.RemoveAt(i);
                }
            }

            // The topmost run takes priority. Without one, the run named in the trigger lets
            // run-ended events still reach the ability that started the run.
            Run thisRunIfAny = GetTopRunStructureOrNull();
            if( thisRunIfAny == null )
            {
                thisRunIfAny = triggerParams.SubjectRun;
            }

            // The ability linked to the ability that started the run can trigger as if it belonged
            // to the run's source card.
            Ability runSource = thisRunIfAny?.AbilitySource?.Ability?.AbilityLinkedToThis;
            if( runSource != null )
            {
                if( runSource.Triggers.Contains(triggerParams.TriggerType) )
                {
                    AbilityInvocationData ai = new AbilityInvocationData( mGameState, this ) 
                        { SourceCard = thisRunIfAny.AbilitySource.Data.SourceCard, SourceAbility = runSource, TriggerParameters = triggerParams, };
                    if( runSource.TriggerConditionFuncs.All(func => func(ai)) )
                    {
                        AbilityActivation instance = CreateTriggeredAbilityActivationInstance( runSource, ai );
                        AddWaitingTrigger(instance);
                    }
                }
            }
        }
        
        #endregion
        
        #region COSTS
        
        public void SetPendingCosts(ref Costs costs, ActionProcedure actionProcedure)
        {
            // The pending cost and the action procedure's computed cost each get their own copy of
            // the effect-cost list.
            PendingCosts = costs;
            PendingCosts.EffectCosts = costs.EffectCosts?.ToList();
            if( actionProcedure != null )
            {
                actionProcedure.ComputedCost = costs;
                actionProcedure.ComputedCost.EffectCosts = costs.EffectCosts?.ToList();
            }
        }


        public void BeginSteal()
        {
            // The steal cost comes from the accessed card and is paid straight away.
            // CompletePendingAction then performs the steal.
            ActionProcedure ap = new ActionProcedure()
            {
                ActionProcedureState = ActionProcedureState.AwaitingCosts, PendingActionPlayer = PlayerSide.Runner,
                PendingAccessAction = AccessAction.Steal
            };
            
            Costs costs = mGameSession.GameState.GetStealCost(mGameSession.GameState.AccessedCard); 
            SetPendingCosts(ref costs, ap);
            PushStateMachine(ap);
            PayUntilInput();
        }

        public void BeginBasicAccessTrash( Ability basicTrash )
        {
            ActionProcedure ap = new ActionProcedure()
            {
                ActionProcedureState = ActionProcedureState.AwaitingCosts, PendingActionPlayer = PlayerSide.Runner,
                PendingAccessAction = AccessAction.Trash,
                PendingAction = new AvailableAction() { Ability = basicTrash, Type = PlayerActionType.Activate }
            };

            Costs costs = mGameSession.GameState.GetFinalCardAccessTrashCosts(mGameSession.GameState.AccessedCard);
            SetPendingCosts(ref costs, ap);
            PushStateMachine(ap);
            PayUntilInput();
        }
        
        public void BeginBasicDraw(AvailableAction action, PlayerSide side, Ability corpDraw, Ability runnerDraw)
        {
            ActionProcedure ap = new ActionProcedure()
            {
                PendingAction = action, PendingActionPlayer = side,
                ActionProcedureState = ActionProcedureState.AwaitingCosts
            };
            ap.PendingAction.Ability = side == PlayerSide.Corporation ? corpDraw : runnerDraw; 
            ap.PendingAction.Type = PlayerActionType.Activate;
            //We could have a queue of abilities and process it when costs finish to handle drawn and datasucked at once
            //and we probably should since effects in the costs can move cards around, but we're saving that for another day
            Costs costs = action.AbilityActivationSource != null ? Costs.NONE : Costs.ONE_CLICK;
            SetPendingCosts(ref costs, ap);
            PushStateMachine(ap);
            PayUntilInput();
        }
        
        public void BeginWish(AvailableAction action, PlayerSide side, Ability corpWish, Ability runnerWish)
        {
            ActionProcedure ap = new ActionProcedure()
            {
                PendingAction = action, PendingActionPlayer = side,
                ActionProcedureState = ActionProcedureState.AwaitingCosts
            };
            ap.PendingAction.Ability = side == PlayerSide.Corporation ? corpWish : runnerWish;
            ap.PendingAction.Type = PlayerActionType.Activate;
            // No cost is set here, so PayUntilInput works from whatever PendingCosts holds.
            PushStateMachine(ap);
            PayUntilInput();
        }

        public void BeginBasicPurge(AvailableAction action, Ability purgeVirusCounters)
        {
            ActionProcedure ap = new ActionProcedure()
            {
                PendingAction = action, PendingActionPlayer = PlayerSide.Corporation,
                ActionProcedureState = ActionProcedureState.AwaitingCosts
            };
            ap.PendingAction.Ability = purgeVirusCounters;
            ap.PendingAction.Type = PlayerActionType.Activate;
            // A purge offered as a resolution-time action costs two clicks. Otherwise it uses the
            // standard purge cost.
            Costs costs = action.AbilityActivationSource != null ? new Costs(){Clicks = 2} : Costs.PURGE;
            SetPendingCosts(ref costs, ap);
            PushStateMachine(ap);
            PayUntilInput();
        }
        
        public void BeginBasicShakeTag( AvailableAction action, Ability shakeTag )
        {
            ActionProcedure ap = new ActionProcedure()
            {
                PendingAction = action, PendingActionPlayer = PlayerSide.Runner,
                ActionProcedureState = ActionProcedureState.AwaitingCosts
            };
            ap.PendingAction.Ability = shakeTag;
            ap.PendingAction.Type = PlayerActionType.Activate;
            Costs costs = Costs.SHAKE_TAG;
            SetPendingCosts(ref costs, ap);
            PushStateMachine(ap);
            PayUntilInput();
        }
        
        public void BeginBasicTagTrash( AvailableAction action, Ability tagTrash )
        {
            ActionProcedure ap = new ActionProcedure()
            {
                PendingAction = action, PendingActionPlayer = PlayerSide.Corporation,
                ActionProcedureState = ActionProcedureState.AwaitingCosts, PendingPrechosenTarget = action.Card1
            };
            ap.PendingAction.Ability = tagTrash;
            ap.PendingAction.Type = PlayerActionType.Activate;

            // The trash cost depends on the card being trashed, which is also set as the prechosen
            // target.
            Costs costs = mGameState.GetFinalTagTrashCost(action.Card1); 
            SetPendingCosts(ref costs, ap);
            
            PushStateMachine(ap);
            PayUntilInput();
        }

        public void BeginRunnerInstall(AvailableAction action)
        {
            ActionProcedure ap = new ActionProcedure()
            {
                PendingAction = action, PendingActionPlayer = PlayerSide.Runner
            };
            
            Costs costs = mGameSession.GameState.GetActionCosts(action, SpendingType.Install, false); 
            PushStateMachine(ap);
            // Installing a program lets the runner trash installed programs first. Programs in the
            // new card's host chain are excluded. If any program remains, the runner chooses
            // trashes before paying.
            if (action.Card1.IsProgram)
            {
                List<CardInstance> installedPrograms = mGameSession.GameState.InstalledPrograms();
                // Walks up from the chosen host through each HostParent, so no host of the new
                // program is offered for trashing.
                for(CardInstance hostBeingInstalledTo = action.Card2; hostBeingInstalledTo != null; hostBeingInstalledTo=hostBeingInstalledTo.HostParent)
                {
                    installedPrograms.Remove(hostBeingInstalledTo);
                }
                if (installedPrograms.Any())
                {
                    ap.ComputedCost = costs;
                    ap.ActionProcedureState = ActionProcedureState.AwaitingTrash;
                    return;
                }
                else
                {
                    TransitionToCostPayment(ap, costs);
                }
            }
            else
            {
                TransitionToCostPayment(ap, costs);
            }

        }

        public void BeginIceInstall(AvailableAction action)
        {
            ActionProcedure ap = new ActionProcedure()
            {
                PendingAction = action, PendingActionPlayer = PlayerSide.Corporation
            };
            
            PushStateMachine(ap);

            if (action.Server != null )
            {
                // Installing ice on a server that already has ice first lets the corp choose ice
                // to trash. Costs are worked out afterwards.
                if( action.Server.Ice.Count > 0 )
                {
                    ap.ActionProcedureState = ActionProcedureState.AwaitingTrash;
                    return;
                }
            }
            Costs costs = mGameSession.GameState.GetActionCosts(ap.PendingAction, SpendingType.Install, false); 
            TransitionToCostPayment(ap, costs);
        }
        
        public void BeginServerInstall(AvailableAction action)
        {
            ActionProcedure ap = new ActionProcedure();
            ap.PendingAction = action;
            ap.PendingActionPlayer = PlayerSide.Corporation;
            PushStateMachine(ap);
            
            if( action.Server != null )
            {
                foreach( CardInstance rootCard in action.Server.Root )
                {
                    bool rootIsAssetOrAgenda = rootCard.Info.Type == CardType.Asset ||
                                      rootCard.Info.Type == CardType.Agenda;
                    bool incomingIsAssetOrAgenda = action.Card1.Info.Type == CardType.Asset ||
                                               action.Card1.Info.Type == CardType.Agenda;
                    bool rootIsRegion = rootCard.Info.SubTypes.Contains(Subtype.Region);
                    bool incomingIsRegion = action.Card1.Info.SubTypes.Contains(Subtype.Region);
                    // Assets and agendas replace each other, and so do regions. Matching root
                    // cards are forced trashes.
                    if( (rootIsAssetOrAgenda && incomingIsAssetOrAgenda) ||(rootIsRegion && incomingIsRegion) )
                    {
                        ap.PendingInstallTrashes.Add( rootCard );
                    }
                }

                // Example: a root holding an upgrade and an asset, with an agenda coming in,
                // forces only the asset, so 2 > 1 and the corp may choose more trashes. With only
                // forced cards, they are trashed at once.
                if( action.Server.Root.Count > ap.PendingInstallTrashes.Count )
                {
                    ap.ActionProcedureState = ActionProcedureState.AwaitingTrash;
                    return;
                }
                else
                {
                    mGameSession.RulesInterface.TrashCardsDirect(ap.PendingInstallTrashes, null, TrashReason.CorpInstall);
                }
            }

            Costs costs = mGameSession.GameState.GetActionCosts(ap.PendingAction, SpendingType.Install, false); 
            TransitionToCostPayment(ap, costs);
        }

        public void BeginPlayEventOrOp(AvailableAction action, PlayerSide side)
        {
            ActionProcedure ap = new ActionProcedure();
            PushStateMachine(ap);
            ap.PendingAction = action;
            ap.PendingActionPlayer = side;
            ap.ActionProcedureState = ActionProcedureState.AwaitingCosts;
            // The original zone is saved before the card moves to the play zone, and costs are
            // worked out after the move.
            ap.PlayedFromZone = action.Card1.Zone;
            mGameSession.RulesInterface.MoveCardInstanceToZoneBack(action.Card1.InstanceID, CardInstanceZoneType.EventOpPlayZone );
            Costs costs = mGameSession.GameState.GetActionCosts(action, SpendingType.Play, false); 
            TransitionToCostPayment(ap, costs);
        }

        public void BeginAdvance(AvailableAction action, PlayerSide side)
        {
            ActionProcedure ap = new ActionProcedure();
            PushStateMachine(ap);
            ap.PendingAction = action;
            ap.PendingActionPlayer = side;
            ap.ActionProcedureState = ActionProcedureState.AwaitingCosts;
            Costs costs = mGameSession.GameState.GetActionCosts(action, SpendingType.Advance, false);
            TransitionToCostPayment(ap, costs);
        }
 
        public void BeginRez(AvailableAction action, PlayerSide side)
        {
            // Starting a rez from an open action window turns it into a timing-window action.
            // Scoring below does the same.
            if( IsChoosingAction() )
            {
                HandleConvenientActionStart( action );
            }
            ActionProcedure ap = new ActionProcedure();
            PushStateMachine(ap);
            ap.PendingAction = action;
            ap.PendingActionPlayer = side;
            ap.ActionProcedureState = ActionProcedureState.AwaitingCosts;
            Costs costs = mGameSession.GameState.GetActionCosts(action, SpendingType.Rez, false);
            TransitionToCostPayment(ap, costs);
        }

        public void BeginScore(AvailableAction action, PlayerSide side)
        {
            if( IsChoosingAction() )
            {
                HandleConvenientActionStart( action );
            }
            ActionProcedure ap = new ActionProcedure();
            PushStateMachine(ap);
            ap.PendingAction = action;
            ap.PendingActionPlayer = side;
            ap.ActionProcedureState = ActionProcedureState.AwaitingCosts;
            Costs costs = mGameSession.GameState.GetActionCosts(action, SpendingType.Score, false);
            TransitionToCostPayment(ap, costs);
        }

        public void BeginRunInitiation(AvailableAction action)
        {
            ActionProcedure ap = new ActionProcedure();
            PushStateMachine(ap);
            ap.PendingAction = action;
            ap.PendingActionPlayer = PlayerSide.Runner;
            ap.ActionProcedureState = ActionProcedureState.AwaitingCosts;
            Costs costs = mGameSession.GameState.GetActionCosts(action, SpendingType.Run, false);
            TransitionToCostPayment(ap, costs);
        }

        public void BeginActivate(AvailableAction action, PlayerSide side)
        {
            Costs costs = mGameSession.GameState.GetActionCosts(action, SpendingType.Use, false);
            
            if( IsChoosingAction() )
            {
                // An activation turns into a convenient action only when some cost option uses no
                // clicks. Otherwise it uses up the action window.
                if( costs.GetFlattened().Any( c => c.Clicks == 0 ) )
                {
                    HandleConvenientActionStart( action );
                }
            }
            
            ActionProcedure ap = new ActionProcedure();
            PushStateMachine(ap);
            ap.PendingAction = action;
            ap.PendingActionPlayer = side;
            ap.ActionProcedureState = ActionProcedureState.AwaitingCosts;

            
            TransitionToCostPayment( ap, costs );
        }

        //Useful for single-cost payments where the source of nest isn't an ability, and there are no card states to invalidate the payment
        public void PayUntilInput()
        {
            // Pays the pending cost as far as it can without input. It returns early for credits,
            // X, or effect costs that need a selection, leaving the interface to finish. Only the
            // first effect cost is handled on each call.
            ActionProcedure ap = mStateStack.Last() as ActionProcedure;
            if( PendingCosts.Credits > 0 )
            {
                return;
            }

            if( PendingCosts.XCredits != null )
            {
                return;
            }
            
            WaitState ws = GetWaitState();
            // GetWaitState tells whether this is a nested cost in an ability, or the cost of the
            // top action procedure.
            bool isNestedCost = ws is { Reason: WaitReason.PayNestedCost };
            
            AbilityActivation nestedExecutingAbility = isNestedCost ? GetExecutingAbilityActivation() : null;
            
            Costs.EffectCost effectCost = PendingCosts.EffectCosts?.FirstOrDefault();
            if( effectCost != null )
            {
                if( effectCost.SelectionFunc == null )
                {
                    Costs.EffectCostContext context = CreateEffectCostContextForPendingActionOrAbilityInProgress(nestedExecutingAbility?.Data);
                    // Effects with no selection run now as cost effects. Trashes are marked as
                    // paid costs, and payment stops if the game ends midway.
                    foreach( RulesEffect re in effectCost.EffectsFunc(context, null ) )
                    {
                        re.Initialize(mGameSession, context.SourceCard, nestedExecutingAbility);
                        if( re is TrashEffect trashRe )
                        {
                            trashRe.mReason = TrashReason.Cost;
                        }
                        re.OnActivate();
                        if( GetMatchState() == MatchState.Ended )
                        {
                            return;
                        }
                    }
                }
                else
                {
                    //Let the UI handle this
                    return;
                }
            }
            
            if( isNestedCost)
            {
                AbilityActivation ai = GetExecutingAbilityActivation();
                // X is handed to the ability being paid for, then reset after paying.
                ai.Data.X = X;
                Asserts.True(PendingCosts.Credits == 0, "Credit payment should go through the credit source path");
                mGameSession.RulesInterface.PayNonCreditCosts( ai.Data.SourceCard, 
                    PendingCosts, 
                    ws.Player, ai.Ability );
                PaidNestedCost();
                X = 0;
            }
            else
            {
                // An activation counts as installed when its card is installed at the time of
                // payment. That flag goes into the ability-used trigger and the history record.
                bool isActivation = false;
                Ability ability = null;
                if( ap.PendingAction?.Type == PlayerActionType.Activate )
                {
                    ability = ap.PendingAction.Ability;
                    isActivation = ap.PendingAction.Card1?.IsInstalled() ?? false;
                }
                Asserts.True(PendingCosts.Credits == 0, "Credit payment should go through the credit source path");
                mGameSession.RulesInterface.PayNonCreditCosts( ap.PendingAction?.Card1, 
                    PendingCosts, 
                    ap.PendingActionPlayer, ability );
                if( ap.PendingAction?.Type == PlayerActionType.Activate )
                {
                    FireTrigger(new TriggerParameters()
                    {
                        TriggerType =  EventTrigger.OnAbilityUsed,
                        SubjectCard = ap.PendingAction.Card1,
                        SubjectAbility = ap.PendingAction.Ability,
                        SubjectCardWasInstalledWhenActivated = isActivation
                    });
                    mGameState.TurnHistory.AddAbilityUsedRecord( ap.PendingAction.Card1, ap.PendingAction.Ability, isActivation, GetTopRunStructureOrNull() );
                }
                // This state lets Update call CompletePendingAction. A free action skips the
                // checkpoint.
                ap.ActionProcedureState = ActionProcedureState.CostsPaidCheckpoint;
                
                if( !ap.ComputedCost.IsNone() )
                {
                    Checkpoint();
                }
            } 

            PendingCosts = Costs.NONE;
        }

        public void TransitionToCostPayment( ActionProcedure ap, Costs costs )
        {
            // Several flattened options make the player choose first. A single option is loaded
            // and paid right away.
            ap.CostOptions = costs.GetFlattened();
            if( ap.CostOptions.Count > 1 )
            {
                ap.ActionProcedureState = ActionProcedureState.AwaitingCostChoice;
            }
            else
            {
                ap.ActionProcedureState = ActionProcedureState.AwaitingCosts;
                Costs cost = ap.CostOptions[0];
                SetPendingCosts(ref cost, ap);
                PrepareInstallRezDiscountSelection(ap.PendingAction);
                PayUntilInput();
            }
        }

        /// <summary>
        /// Offers an install discount for corp installs that have a rez discount and no chosen
        /// amount yet (negative). The maximum is the smaller of the discount and the pending
        /// credits, floored at 0. For example, a discount of 3 with 2 credits gives 2, and X may
        /// then be at most 2. With 0 credits, the discount is set to 0 at once.
        /// </summary>
        private void PrepareInstallRezDiscountSelection(AvailableAction pendingAction)
        {
            if (pendingAction == null) return;
            if (pendingAction.Type != PlayerActionType.InstallCorp) return;
            if (pendingAction.InstallRezTotalDiscount <= 0) return;
            if (pendingAction.InstallDiscountAmount >= 0) return;
            
            int maxInstallDiscount = System.Math.Min(pendingAction.InstallRezTotalDiscount, System.Math.Max(0, PendingCosts.Credits));
            if (maxInstallDiscount == 0)
            {
                pendingAction.InstallDiscountAmount = 0;
                return;
            }
            PendingCosts.XCredits = xCtx => xCtx.CandidateX <= maxInstallDiscount;
            
        }

        private void CompletePendingAction()
        {
            ActionProcedure apc = mStateStack.Last() as ActionProcedure;
            PlayerActionType pat = apc.PendingAction?.Type ?? PlayerActionType.None;

            // Access actions are handled first, then the pending action's type picks its
            // finalizer.
            if( apc.PendingAccessAction == AccessAction.Steal )
            {
                AccessActionChosen();
                //We need a 10$ word for defaulting "SourceEffect is null" the way we do elsewhere
                MoveCardsEffect me = MoveCardsEffect.CreateSteal(mGameSession.GameState.AccessedCard);
                // The steal goes through a game-invoked move effect, so it can be interrupted or
                // replaced.
                CreateGameInvokedEffects(me);
            }else if( apc.PendingAccessAction == AccessAction.Trash )
            {
                FinalizeAccessTrash();
            }
            else
            {
                if( pat == PlayerActionType.Rez )
                {
                   FinalizeRez();
                }else if( pat == PlayerActionType.Score )
                {
                   FinalizeScore();
                }else if( pat == PlayerActionType.Run )
                {
                   FinalizeRun();
                }else if( pat == PlayerActionType.ReturnAccessedCard )
                {
                   AccessActionChosen();
                } else if( pat == PlayerActionType.Activate )
                {
                    FinalizeAbilityActivation();
                }
                else if( pat == PlayerActionType.PlayEventOrOp )
                {
                    Asserts.Unreachable();
                }
                else if( pat == PlayerActionType.InstallRunner && apc.PendingAction.Card1.Info.Side == PlayerSide.Runner)
                {
                   //This lets us special case foreign costs
                   FinalizeRunnerInstall();
                }
                else if( pat == PlayerActionType.InstallCorp && apc.PendingAction.Card1.Info.Type == CardType.ICE)
                {
                    FinalizeIceInstall();
                }
                else if( pat == PlayerActionType.InstallCorp && apc.PendingAction.Card1.Info.Type != CardType.ICE)
                {
                    FinalizeServerInstall();
                }else if( pat == PlayerActionType.Advance )
                {
                    FinalizeAdvance();
                }
                else
                {
                    //Should be unreachable
                    Asserts.Unreachable();
                }
            }
        }

        public ActionProcedure GetActiveActionProcedure()
        {
            return mStateStack.Last() as ActionProcedure;
        }

        public ActionProcedure GetTopmostActionProcedure()
        {
            return GetTopmostStateMachineOfType<ActionProcedure>();
        }

        private void FinalizeRez()
        {
            AvailableAction action = GetCurrentStateMachine<ActionProcedure>().PendingAction;
            mGameSession.RulesInterface.RezCard(action.Card1);
            mGameSession.PlayerLog.CardRezzed(action.Card1);
            // An action started from a resolution-time offer returns control to that offer.
            // Otherwise the paid-ability window refreshes. The score finalizer below does the
            // same.
            if( action?.AbilityActivationSource != null )
            {
                if( action.AbilityActivationSource != null )
                {
                    RtaChosen(action);
                }
            }
            else
            {
                RefreshTimingWindow();
            }
        }
        
        private void FinalizeScore()
        {
            AvailableAction action = GetCurrentStateMachine<ActionProcedure>().PendingAction;
            // Scoring is a game-invoked move effect, so interrupts can respond before the card is
            // scored.
            CreateGameInvokedEffects(MoveCardsEffect.CreateScore(action.Card1));
            mGameSession.PlayerLog.ScoreCard(action.Card1);
            if( action?.AbilityActivationSource != null )
            {
                if( action.AbilityActivationSource != null )
                {
                    RtaChosen(action);
                }
            }
            else
            {
                //Same as with activation - score & advance timing windows are a bit of a weird edge
                RefreshTimingWindow();
            }
        }

        private void FinalizeRun()
        {
            AvailableAction action = GetCurrentStateMachine<ActionProcedure>().PendingAction;
            mGameSession.PlayerLog.RunStarts(action.Server);
            if( action?.AbilityActivationSource != null )
            {
                if( action.AbilityActivationSource != null )
                {
                    RtaChosen(action);
                }
            }
            else
            {
                //Move this actiontaken before entering a run, since we want the initiate event sequence split to the
                //start of the "next" action
                ActionTaken();
                mGameSession.GameState.TurnHistory.AddActionTakenRecord(action);
            }
            StartRun(action.Server, action.AbilityActivationSource);
        }

        private void FinalizeAccessTrash()
        {
            ActionProcedure ap = GetCurrentStateMachine<ActionProcedure>();
            // Basic access trash resolves as a paid ability of the pending action, with X and the
            // prechosen target.
            AbilityInvocationData data = new AbilityInvocationData(mGameSession.GameState, this)
                { SourceCard = ap.PendingAction.Card1, SourceAbility = ap.PendingAction.Ability, X =X, PrechosenTarget = ap.PendingPrechosenTarget};
            mGameSession.PlayerLog.BasicAccessTrash(mGameSession.GameState.AccessedCard);
            AccessActionChosen();
            CreatePaidAbilityActivationInstance(ap.PendingAction.Ability, data);
        }

        
        private void FinalizeAbilityActivation()
        {
            ActionProcedure ap = GetCurrentStateMachine<ActionProcedure>();
            AvailableAction action = ap.PendingAction;
            AbilityInvocationData data = new AbilityInvocationData(mGameSession.GameState, this)
                { SourceCard = action.Card1, SourceAbility = action.Ability, X =X, PrechosenTarget = ap.PendingPrechosenTarget};
            CreatePaidAbilityActivationInstance(action.Ability, data);

            if( action.Ability.AbilityType != AbilityType.Basic )
            {
                mGameSession.PlayerLog.ActivateAbility(ap.PendingActionPlayer, action.Card1);
            }
            if( action?.AbilityActivationSource != null )
            {
                if( action.AbilityActivationSource != null )
                {
                    RtaChosen(action);
                }
            }
            else
            {
                // Spending at least one click uses up the action. Free activations refresh the
                // timing window, except access abilities and abilities tagged for wishing.
                if( ap.ComputedCost.Clicks >= 1 )
                {
                    ActionTaken();
                    mGameSession.GameState.TurnHistory.AddActionTakenRecord(action);
                }else if( !( data.SourceAbility.IsAccessAbility || action.Ability.Tags.Contains(AbilityTag.Dev_Wish) ) )
                {
                    //explicitly let free, non-access timing window abilities refresh the priority window
                    //not perfect (doesn't catch a case like vulnerability or oracle may) but works in enough cases
                    //to be live-able
                    RefreshTimingWindow();
                }
            }
        }
        
        private void FinalizePlayEventOrOp()
        {
            ActionProcedure ap = GetCurrentStateMachine<ActionProcedure>();
            AvailableAction action = ap.PendingAction;
            CardInstance card = action.Card1;
            // Recurring credits are added to the card as it is played.
            card.Credits += card.CardRules.MaxRecurringCredits(card);

            mGameSession.PlayerLog.PlayEventOp(ap.PendingActionPlayer, action.Card1);
            if( action?.AbilityActivationSource != null )
            {
                if( action.AbilityActivationSource != null )
                {
                    RtaChosen(action);
                }
            }
            else
            {
                ActionTaken();
                mGameSession.GameState.TurnHistory.AddActionTakenRecord(action);
            }
            
            CardInstance hostParent = null;
            // Card2 becomes the host when hosting there is valid. Otherwise it becomes the
            // prechosen target for the play abilities.
            if( action.Card2 != null && mGameState.IsValidHostedInstall(action.Card1, action.Card2 ) )
            {
                hostParent = action.Card2;
            }
            else
            {
                ap.PendingPrechosenTarget = action.Card2;
            }
            if( hostParent != null )
            {
                mGameSession.GameState.HostCard(hostParent.InstanceID, card.InstanceID);
                // we pretend condition counters have this zone when hosted (this allows us
                // to record their CardLocations instead of their HostParentID)
                if (card.Info.Type == CardType.Event || card.Info.Type == CardType.Operation)
                    card.SetZone(CardInstanceZoneType.HostedConditionCounter);
            }

            // A played current is stored so the next checkpoint trashes the older current. Two
            // currents before one checkpoint fail the assertion.
            if( card.Info.SubTypes.Contains(Subtype.Current) )
            {
                Asserts.True(mGameSession.TimingEngine.NewCurrent == null, "Somehow we played 2 currents before a checkpoint");
                mGameSession.TimingEngine.NewCurrent = card;
            }
            
            mGameSession.TimingEngine.FireDirectTrigger(card, EventTrigger.OnPlay);
            mGameSession.TimingEngine.FireTrigger( EventTrigger.OnOtherPlayed, card );
            mGameSession.GameState.TurnHistory.AddEventOpRecord(card.Info);
            

            // Play abilities are queued and run one per Update once the event-or-op checkpoint has
            // passed.
            ap.PendingPlayAbilities = new List<Ability>(card.CardRules.GetPlayAbilities());
            ap.ActionProcedureState = ActionProcedureState.EventOrOpCheckpoint;
            Checkpoint();
        }
        
        private void FinalizeRunnerInstall()
        {
            ActionProcedure ap = GetCurrentStateMachine<ActionProcedure>();
            // An install from a resolution-time offer is logged as an activation and returns to
            // that offer instead of using up an action.
            bool isActivation = ap.PendingAction.AbilityActivationSource != null;
            mGameSession.PlayerLog.BasicInstall_Runner(ap.PendingAction.Card1, isActivation, ap.ComputedCost.Credits,
                ap.PendingInstallTrashes, ap.PendingAction.AbilityActivationSource?.Data?.SourceCard);
            mGameSession.RulesInterface.MoveCardWithSideEffects(ap.PendingAction.Card1, ap.PendingAction.Card1, 
                CardInstanceZoneType.Rig, CardMoveType.Install, null, 0,
                ap.PendingAction.Card2, false, null,false,
                ap.PendingAction.AbilityActivationSource, 0, ap.ComputedCost.Credits);
            mGameSession.GameState.TurnHistory.AddInstallRecord(ap.PendingAction.Card1, null, ap.PendingAction.AbilityActivationSource);
            if( isActivation )
            {
                if( ap.PendingAction.AbilityActivationSource != null )
                {
                    RtaChosen(ap.PendingAction);
                }
            }
            else
            {
                ActionTaken();
                mGameSession.GameState.TurnHistory.AddActionTakenRecord(ap.PendingAction);
            }
        }

        private void FinalizeIceInstall()
        {
            ActionProcedure ap = GetCurrentStateMachine<ActionProcedure>();
            AvailableAction action = ap.PendingAction;
            bool isActivation = action?.AbilityActivationSource != null;
            Server server = action.Server;
            CardInstance card = action.Card1;

            // A null server means installing into a new remote server.
            if( server == null )
            {
                server = mGameSession.RulesInterface.CreateNewRemoteServer();
            }
          
            // A destination index of -1 places the ice at the end of the list, the outermost
            // position. A server with two ice puts it at index 2.
            int idx = action.DestinationIndex == -1 ? server.Ice.Count : action.DestinationIndex;
            mGameSession.PlayerLog.BasicInstall_Ice(isActivation, server, ap.ComputedCost.Credits, ap.PendingInstallTrashes,
                ap.PendingAction.AbilityActivationSource?.Data?.SourceCard);
            mGameSession.RulesInterface.MoveCardWithSideEffects(card, card, CardInstanceZoneType.CorpInstalled, 
                CardMoveType.Install, server, idx,
                null, false, null, action.DestinationIndex != -1,
                null, ap.ComputedCost.Credits);
            mGameSession.GameState.TurnHistory.AddInstallRecord(card, server, action.AbilityActivationSource);
            
            if( !isActivation )
            {
                ActionTaken();
                mGameSession.GameState.TurnHistory.AddActionTakenRecord(action);
            }
            else
            {
                //Score, advance, rez go into the same category; we can't convenient-action them because we can have
                //2+ of the same target-based RTA on screen at once, and because the instruction index or other important 
                //state is lost across conveniently aborting.
                if( action.AbilityActivationSource != null )
                {
                    RtaChosen( action );
                }
            }
        }
        
        private void FinalizeServerInstall()
        {
            ActionProcedure ap = GetCurrentStateMachine<ActionProcedure>();
            AvailableAction action = ap.PendingAction;
            

            bool isActivation = action?.AbilityActivationSource != null;
            Server server = action.Server;
            CardInstance card = action.Card1;
            if( server == null )
            {
                server = mGameSession.RulesInterface.CreateNewRemoteServer();
            }
            mGameSession.PlayerLog.BasicInstall_Root(isActivation, server, ap.PendingInstallTrashes, ap.PendingAction.AbilityActivationSource?.Data?.SourceCard);
            mGameSession.RulesInterface.MoveCardWithSideEffects(card, card, 
                CardInstanceZoneType.CorpInstalled, 
                CardMoveType.Install, server, 0, 
                null, false, null);
            // Cards installed face up are revealed to the AI knowledge stream.
            if( action.FaceUp )
            {
                card.SetCardState(CardState.FaceUp);
                mGameSession.AiKnowledgeEventStreams?.CardSeen(card, CardInstanceZoneType.CorpInstalled, card.Server, card.GetIndexInZone());
            }
            
            mGameSession.GameState.TurnHistory.AddInstallRecord(card, server, action.AbilityActivationSource);
            
            if( !isActivation )
            {
                ActionTaken();
                mGameSession.GameState.TurnHistory.AddActionTakenRecord(action);
            }
            else
            {
                if( action.AbilityActivationSource != null )
                {
                   RtaChosen(action); 
                }
            }
        }
        
        private void FinalizeAdvance()
        {
            AvailableAction action = GetCurrentStateMachine<ActionProcedure>().PendingAction;
            // Advancing from a resolution-time offer is not supported, so advancing always uses up
            // the action.
            Asserts.True(action?.AbilityActivationSource == null, "We don't support resolution-time advance actions");
            mGameSession.RulesInterface.PlaceAdvancementToken( action.Card1, 1 );
            FireTrigger( EventTrigger.OnAdvancingCard, action.Card1 );
            mGameSession.PlayerLog.BasicAdvance(action.Card1);
            mGameSession.GameState.TurnHistory.AddAdvanceRecord(action.Card1, null);
            ActionTaken();
            mGameSession.GameState.TurnHistory.AddActionTakenRecord(action);
            mGameSession.AiKnowledgeEventStreams?.CardAdvanced(action.Card1, action.Card1.Zone, action.Card1.Server, action.Card1.GetIndexInZone());
        }
        
        #endregion
    }
}
