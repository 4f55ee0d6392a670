using System.Collections.Generic;
using Netrunner.Protocol;
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Engine
{
    /// <summary>
    /// Describes one card ability. It is built through chained calls, and the private builder
    /// fields decide where each new instruction is attached.
    /// </summary>
    public class Ability
    {
        public int AbilityId;

        public bool IsOptionalTrigger = false;
        public bool IsPersistentAbility = false;
        public AutoTriggerStep AutoTriggerStep;

        public bool IsAssumedTrigger = false;

        /// This ability's owner or current controller can activate at instant speed
        public bool IsInterrupt = false;

        /// Abilities which deal with breaching servers
        public bool IsAccessAbility = false;

        /// Sometimes an ability can be linked to another ability
        public Ability AbilityLinkedToThis = null;
        public bool IsLinkedAbility = false;

        public Func<CardInstance, bool> CreditSourceRestrictionFunc; /// Restricts card sources which can use this ability to convert 1 credit to another resource type
        public Func<CGameState, int> DynamicCreditCostFunc;

        /// This field is used if this ability creates a delayed trigger
        public AbilityInvocationData DelayedTriggerCreationData;

        /// This field is used to controll the expiry of delayed triggers/granted abilities
        /// during the ability's resolution. Otherwise use expiry directly on persistent effects.
        public RulesScope DelayedTriggerDuration;
        public TriggerPersistence DelayedTriggerPersistence;

        /// This field is used if this ability has granted another ability
        public AbilityInvocationData GrantedAbilityCreationData;
        public RulesScope GrantedAbilityDuration;

        public AbilityType AbilityType;
        public EventTrigger[] Triggers = Array.Empty<EventTrigger>();
        public List<Func<AbilityInvocationData, bool>> TriggerConditionFuncs = new();

        public string DescriptionString = "";

        public List<AbilityCondition> AbilityConditions = new();

        /// Used to determine if an interrupt trigger's effects are worth responding to
        public Func<AbilityInvocationData, List<RulesEffect>, bool> AbilityRelevanceFunc;

        public CardInstanceZoneType AlwaysActiveInZone;
        public bool IsAlwaysActive = false;
        public Func<CardInstance, bool> OnlyActiveIfFunc = null;
        public Ability LinkedAbilityParent = null;

        public Costs ActivationCost;

        public PlayerSide Controller;

        /// <summary>
        /// This stays -1 until AutoBreak sets a count.
        /// </summary>
        public int AutoBreakAmount = -1;

        public bool BatchMultipleTriggers = true;

        public List<AbilityTag> Tags = new();

        /// Used for checkpoint UI/Autopilot readability on Click abilities
        public List<InstructionDefinition> Instructions = new();
        /// <summary>
        /// Builder state: these fields are only used while the ability is being defined through the
        /// chained methods below.
        /// </summary>
        private InstructionDefinition mInstructionBeingConstructed;
        private OptionSelectionNode mOptionsBeingConstructed;
        private ModeSelectionNode mModesBeingConstructed;
        private ForeachLoopNode mForeachBeingConstructed;
        private ForLoopNode mForLoopBeingConstructed;
        private NestedCostNode mNestedCostBeingConstructed;
        private NestedCostBuilderState mNestedCostNodeBuilderState;
        private CardRules mCardRulesClassBeingConstructed;

        public Ability()
        {
        }

        public Ability(CardRules owningRules)
        {
            mCardRulesClassBeingConstructed = owningRules;
        }

        public override string ToString()
        {
            return DescriptionString;
        }

        // Mostly for debugging converted ability objects
        public Ability GetShallowCopy()
        {
            // The copy is shallow, so Instructions, Tags, AbilityConditions, Triggers and the
            // delegates are shared with the original.
            return (Ability)MemberwiseClone();
        }

        public Ability Convert(ConversionContext context)
        {
            // Abilities without delayed trigger data are returned as-is and stay shared rather
            // than copied.
            if (DelayedTriggerCreationData == null) return this;

            var replacement = GetShallowCopy();
            // The original and its copy are recorded in the context before the delayed trigger
            // data on the copy is replaced with its converted form.
            context.AddMutableAbility(this, replacement);
            replacement.DelayedTriggerCreationData = context.GetAbilityInvocationData(DelayedTriggerCreationData);
            return replacement;
        }

        public bool MeetsAbilityConditions(AbilityInvocationData invocationData)
        {
            return AbilityConditions.All(ac => ac.IsSatisfied(invocationData));
        }

        public bool MeetsAbilityConditionsWithIgnoreFlags(
            AbilityInvocationData invocationData,
            AbilityConditionFlags ignoreFlags)
        {
            // A condition is skipped when any of its flags overlaps ignoreFlags. For example,
            // flags 0b0101 with ignoreFlags 0b0100 skip it, while ignoreFlags 0b0010 does not.
            return AbilityConditions.All(ac =>
                (ac.Flags & ignoreFlags) != 0 || ac.IsSatisfied(invocationData));
        }

        /// Returns false if this ability MUST affect game state (e.g. rez cards / trash card in hand),
        /// but no such effect can be generated (e.g. cannot rez cards, there are no valid targets, etc).
        /// Used to determine if ability activation should be suppresed by NCIGS rule.
        public bool MeetsHalfAssedNCIGSConditions(AbilityInvocationData invocationData)
        {
            // Subroutines and mandatory triggers always pass, because RequiresChangeInGameState is
            // false for them.
            if (!RequiresChangeInGameState()) return true;

            // NCIGS determines if "you must be able to legally ALTER THE GAME STATE to spend credits"
            // Since the game state isn't based on Ability Instructions, we need to use PredictInstructionEffects
            // to determine if the instruction *tries* to alter the game state.
            // We do that here, because NCIGS needs this info.

            // EX: An ability with a single instruction which is forced to trash an upgrade but a trash is
            // prevented by restoration, can't change gamestate -> NCIGS fails.
            // EX2: A scored run event which puts a quest counter on itself when you score still changed the game
            // state, so we can return true even if we don't have any targets.

            // NOTE:
            // There is a problem with this algorithm when abilities are linked, like
            // Exile: Cybertumor avast abilities because those IRL don't give you a chance
            // to break EACH avast, while ours might. So we only run this check on the first instruction
            // if there is only 1 instruction, and 1 instruction in if-paid-nested cost
            if (Instructions.Count == 1)
            {
                // The effect prediction only runs when the single instruction consists of nothing
                // but an EffectsFunc. If none of the predicted effects changes the game state,
                // including when no effects are predicted, the check fails.
                var instruction = Instructions.Single();
                // Prevented cost checks currently aren't compatible with multiple instructions
                if (instruction.EffectsFunc != null &&
                    instruction.TargetGenerators == null &&
                    instruction.ResolutionTimeActionsFunc == null &&
                    instruction.OnRtaFunc == null &&
                    !instruction.Choices.Any()
                    )
                {
                    var effects = invocationData.TimingEngine.PredictInstructionEffects(instruction, invocationData);
                    var changesState = false;
                    foreach (var effect in effects)
                    {
                        changesState = effect.WillChangeGameState();
                        if (changesState) break;
                    }

                    if (!changesState)
                    {
                        return false;
                    }
                }
            }

            // check nested cost
            var nestedCost = Instructions.FirstOrDefault()?.NestedCost;
            // The same prediction is applied to the if-paid branch of the first instruction's
            // nested cost, but only when that branch holds exactly one instruction.
            if (nestedCost != null && nestedCost.IfPaidInstructions != null && nestedCost.IfPaidInstructions.Count == 1)
            {
                var instruction = nestedCost.IfPaidInstructions.Single();
                // Prevented cost checks currently aren't compatible with multiple instructions
                if (instruction.EffectsFunc != null &&
                    instruction.TargetGenerators == null &&
                    instruction.ResolutionTimeActionsFunc == null &&
                    instruction.OnRtaFunc == null &&
                    !instruction.Choices.Any()
                    )
                {
                    var effects = invocationData.TimingEngine.PredictInstructionEffects(instruction, invocationData);
                    var changesState = false;
                    foreach (var effect in effects)
                    {
                        changesState = effect.WillChangeGameState();
                        if (changesState) break;
                    }

                    if (!changesState)
                    {
                        return false;
                    }
                }
            }
            
            // A single server choice with no enabled options can't change the game state
            if (Instructions.Count == 1 && Instructions.Single().Choices.Count == 1)
            {
                // ChoiceFunc is called during this check, not only when the ability resolves.
                var choice = Instructions.Single().Choices.Single().ChoiceFunc(invocationData);
                var selectRequest = choice as SelectServerRequest;
                if (selectRequest != null)
                {
                    // If none of the options are enabled (can change gs), nothing changes
                    if (selectRequest.EnabledOptions.AllFalse())
                    {
                        return false;
                    }
                }
            }

            var lacksValidTargets = false;
            foreach (var instruction in Instructions)
            {
                // The scan stops at the first instruction that disallows prediction, so later
                // instructions are not checked for targets.
                if (!instruction.AllowTargetPrediction)
                    break;

                if (!instruction.HasValidTargets(invocationData))
                {
                    lacksValidTargets = true;
                    break;
                }

                // An instruction that can affect NCIGS and has targets, choices, resolution-time
                // actions or effects ends the scan. Its own targets were already checked; the
                // instructions after it are not.
                if (instruction.CanAffectNCIGS)
                {
                    if (instruction.TargetGenerators != null)
                        break;

                    if (instruction.Choices.Any())
                        break;

                    if (instruction.ResolutionTimeActionsFunc != null)
                        break;

                    if (instruction.OnRtaFunc != null)
                        break;

                    if (instruction.EffectsFunc != null)
                        break;
                }
            }

            if (Instructions.Any())
            {
                if (Instructions.First().NestedCost?.IfPaidInstructions != null)
                {
                    // This applies the same scan to the first instruction's if-paid instructions.
                    // A missing target here fails the check even when the top-level scan passed.
                    foreach (var instruction in Instructions.First().NestedCost.IfPaidInstructions)
                    {
                        if (!instruction.AllowTargetPrediction)
                            break;

                        if (!instruction.HasValidTargets(invocationData))
                        {
                            lacksValidTargets = true;
                            break;
                        }
                        
                        if (instruction.CanAffectNCIGS)
                        {
                            if (instruction.TargetGenerators != null)
                                break;

                            if (instruction.Choices.Any())
                                break;

                            if (instruction.ResolutionTimeActionsFunc != null)
                                break;

                            if (instruction.OnRtaFunc != null)
                                break;

                            if (instruction.EffectsFunc != null)
                                break;
                        }
                    }                    
                }
            }
            
            return !lacksValidTargets;
        }

        public bool RequiresChangeInGameState()
        {
            // Returns false only for subroutines and mandatory triggers. A trigger whose first
            // instruction has a nested cost counts as optional, and every other ability type
            // returns true.
            var isSub = this.AbilityType == AbilityType.Subroutine;
            var isTriggeredWithNestedCost = Instructions.Any() && Instructions.First().NestedCost != null;
            var isOptionalTrigger = AbilityType == AbilityType.Triggered && IsOptionalTrigger;
            var isTriggeredWithNestedOptionalCost = AbilityType == AbilityType.Triggered && isTriggeredWithNestedCost ;
            var isMandatoryTrigger = AbilityType == AbilityType.Triggered &&
                                     !isOptionalTrigger && !isTriggeredWithNestedOptionalCost;

            return !(isSub || isMandatoryTrigger);
        }

        /// Triggered Abilities

        /// Add a clause to an ability's trigger condition. This does not need to be an "if" condition
        public Ability TriggerCondition(Func<AbilityInvocationData, bool> condition)
        {
            // Interrupt triggers must use RelevanceCondition instead of this method.
            Asserts.True(
                AbilityType == AbilityType.Triggered || AbilityType == AbilityType.StaticTrigger,
                "Only Triggered (or static triggered) abilities should have trigger conditions");
            Asserts.True(!IsInterrupt,
                "Use RelevanceCondition instead of TriggerCondition on interrupt triggers");

            TriggerConditionFuncs.Add(condition);
            return this;
        }

        /// "You can only [activate] if [condition] like "You can only paid trash [this card] if it has a virus counter on it"
        public Ability AbilityCondition(Func<AbilityInvocationData, bool> condition)
        {
            return AbilityCondition(new CustomAbilityCondition()
            {
                ConditionFunc = condition,
                Description = "Generic Function",
            });
        }

        public Ability AbilityCondition(AbilityCondition condition)
        {
            Asserts.True(
                AbilityType == AbilityType.Basic ||
                AbilityType == AbilityType.Triggered ||
                AbilityType == AbilityType.Paid,
                "Only Basic, Triggered, and Paid abilities should have ability conditions");

            AbilityConditions.Add(condition);
            return this;
        }

        public Ability RelevanceCondition(Func<AbilityInvocationData, List<RulesEffect>, bool> condition)
        {
            AbilityRelevanceFunc = condition;
            return this;
        }

        // Flags

        public Ability Optional()
        {
            // The flag is set before the assert runs, so a subroutine is still marked optional
            // when asserts do not halt execution.
            IsOptionalTrigger = true;
            Asserts.True(AbilityType != AbilityType.Subroutine, "Subroutines are never optional");
            return this;
        }

        public Ability Access()
        {
            IsAccessAbility = true;
            return this;
        }

        public Ability Persistent()
        {
            IsPersistentAbility = true;
            return this;
        }

        public Ability Prevention()
        {
            return this;
        }

        public Ability Tag(AbilityTag tag)
        {
            Tags.Add(tag);
            return this;
        }

        public Ability AutoTrigger(AutoTriggerStep step)
        {
            AutoTriggerStep = step;
            return this;
        }

        public Ability AssumeTrigger()
        {
            IsAssumedTrigger = true;
            return this;
        }

        public Ability DontBatchMultipleTriggers()
        {
            BatchMultipleTriggers = false;
            return this;
        }

        public Ability CreditSourceRestriction(Func<CardInstance, bool> creditSourceRestrictionFunc)
        {
            CreditSourceRestrictionFunc = creditSourceRestrictionFunc;
            return this;
        }

        public Ability DynamicCreditCost(Func<CGameState, int> func)
        {
            DynamicCreditCostFunc = func;
            return this;
        }

        public Ability Description(string description)
        {
            // Placeholders become rich-text sprite tags, so "Gain 2{credit}" becomes "Gain
            // 2<sprite name="credit">".
            description = description.Replace("{credit}", "<sprite name=\"credit\">");
            description = description.Replace("{click}", "<sprite name=\"click\">");
            description = description.Replace("{trash}", "<sprite name=\"trash\">");
            DescriptionString = description;
            return this;
        }

        /// Works like an Always On ability (e.g. Siphon for grip zone)
        public Ability ActiveInZone(CardInstanceZoneType zone)
        {
            AlwaysActiveInZone = zone;
            return this;
        }

        /// AlwaysActive keyword like Myriad
        public Ability AlwaysActive()
        {
            IsAlwaysActive = true;
            return this;
        }

        /// Use "Load" effect timing instead of "ETI" effect timing for "Only if installed as a program" functionality
        public Ability OnlyActiveIf(Func<CardInstance, bool> onlyActiveIfFunc)
        {
            OnlyActiveIfFunc = onlyActiveIfFunc;
            return this;
        }

        public Ability ActivationPlayer(PlayerSide side)
        {
            Controller = side;
            return this;
        }

        public Ability AutoBreak(int numSubs)
        {
            AutoBreakAmount = numSubs;
            return this;
        }

        public Ability LinkedTriggeredAbility(params EventTrigger[] triggers)
        {
            // The linked ability uses the card's side as its controller, not this ability's
            // Controller. Chained calls after this one configure the linked ability until
            // EndLinkedTriggeredAbility returns the parent.
            var linkedAbility = new Ability(mCardRulesClassBeingConstructed)
            {
                AbilityType = AbilityType.Triggered,
                Triggers = triggers,
                AbilityId = mCardRulesClassBeingConstructed.IdGenerator.GetNextId(),
                Controller = mCardRulesClassBeingConstructed.Info.Side, 
                IsLinkedAbility = true,
                LinkedAbilityParent = this
            };

            // Only one linked ability is kept, so a second call replaces the first link.
            AbilityLinkedToThis = linkedAbility;
            return linkedAbility;
        }

        public Ability EndLinkedTriggeredAbility()
        {
            Asserts.True(IsLinkedAbility && LinkedAbilityParent != null,
                "EndLinkedTriggeredAbility called on a non-linked ability");

            return LinkedAbilityParent;
        }

        /// Replacement effects which spawn delayed triggers
        public Ability Instruction_RegisterBreachReplacement(Func<Ability> replacementGenerator)
        {
            return
            Instruction()
            .Effects((data) => new SpawnDelayedTriggerEffect(RulesScope.Run, data, replacementGenerator));
        }

        /// Instructions are specific, distinct parts of an Ability with unique costs and effects which can be
        /// used when they need to be. This replaces the "after-a-semicolon" paradigm of instructions.
        /// These overloaded methods correspond directly to how X interacts with Instructions
        public Ability Instruction()
        {
            // The instruction goes to the first builder that is set, in this order: options,
            // modes, foreach, for, nested cost. Only when none is set does it go to the top-level
            // list.
            var instruction = new InstructionDefinition();
            mInstructionBeingConstructed = instruction;
            if (mOptionsBeingConstructed != null)
            {
                // An instruction is added to the most recently declared option; the same holds for
                // modes below.
                mOptionsBeingConstructed.Options.Last().Instructions.Add(instruction);
            }
            else if (mModesBeingConstructed != null)
            {
                mModesBeingConstructed.Modes.Last().Instructions.Add(instruction);
            }
            else if (mForeachBeingConstructed != null)
            {
                mForeachBeingConstructed.Instructions.Add(instruction);
            }
            else if (mForLoopBeingConstructed != null)
            {
                mForLoopBeingConstructed.Instructions.Add(instruction);
            }
            else if (mNestedCostBeingConstructed != null)
            {
                if(mNestedCostNodeBuilderState == NestedCostBuilderState.ConstructingIfPaid)
                {
                    // The branch lists start out null and are only created when the first
                    // instruction is added to them.
                    if(mNestedCostBeingConstructed.IfPaidInstructions == null)
                    {
                        mNestedCostBeingConstructed.IfPaidInstructions = new List<InstructionDefinition>();
                    }
                    mNestedCostBeingConstructed.IfPaidInstructions.Add(instruction);
                }
                else if(mNestedCostNodeBuilderState == NestedCostBuilderState.ConstructingIfNotPaid)
                {
                    if(mNestedCostBeingConstructed.IfNotPaidInstructions == null)
                    {
                        mNestedCostBeingConstructed.IfNotPaidInstructions = new List<InstructionDefinition>();
                    }
                    mNestedCostBeingConstructed.IfNotPaidInstructions.Add(instruction);
                }
                else
                {
                    Asserts.Fail("Nested cost given an instruction without specifying IfPaid or IfNotPaid");
                }
            }
            else
            {
                Instructions.Add(instruction);
            }
            return this;
        }

        /// Some Choice Abilities are pretty free-form, and we/code just need a Choice's input.
        /// (e.g. Apex Flow Injector, pick a number: for now, we're just skipping running if you can't go all the way
        /// EX RA Valley Grid, choose 3 consecutive HQ servers for HQ Jam - can't guarantee to always hit, if you can't legally hit, skip running)
        /// (e.g. 1 Datadealer, name a card: for now, we're going to mandate you choose a card in your hand: The card is a proxy for the input)
        /// (e.g. directorate, rez any number of ice), or for get some input about how an old ability was resolved
        /// (saved recollections, choose x icebreakers if all your icebreakers cost <= 5 to install)
        public Ability Choice(Func<AbilityInvocationData, DecisionRequest> choiceFunc)
        {
            return Choice("DEFAULT", choiceFunc);
        }

        public Ability Choice(string choiceName, Func<AbilityInvocationData, DecisionRequest> choiceFunc)
        {
            // Name uniqueness is checked only against choices on the top-level instructions.
            // Instructions nested in options, modes, loops or nested costs are not scanned.
            foreach (var instr in Instructions)
            {
                foreach (var choice in instr.Choices)
                {
                    Asserts.True(choice.ChoiceName != choiceName,
                        "Choice named \"" + choiceName + "\" is already in use by this ability");
                }
            }

            // This requires a current instruction. Option, Mode, IfPaid, IfNotPaid and EndMay all
            // clear it, so Instruction must be called again after them.
            mInstructionBeingConstructed.Choices.Add(new ResolutionTimeChoice()
            {
                ChoiceName = choiceName,
                ChoiceFunc = choiceFunc
            });

            return this;
        }

        public Ability ChoiceNotification(Func<AbilityInvocationData, string> notificationFunc)
        {
            Asserts.True(mInstructionBeingConstructed != null);
            Asserts.True(mInstructionBeingConstructed.Choices.Any());
            mInstructionBeingConstructed.Choices.Last().NotificationFunc = notificationFunc;
            return this;
        }

        public Ability InstructionCondition(Func<AbilityInvocationData, bool> condition)
        {
            mInstructionBeingConstructed.ConditionFuncs.Add(condition);
            return this;
        }

        /// Usage is always straightforward: "cause XXX damage", "draw XXX cards", "rez this card", etc
        public Ability Effects(Func<AbilityInvocationData, RulesEffect[]> effectsFunc)
        {
            mInstructionBeingConstructed.EffectsFunc = effectsFunc;
            return this;
        }

        public Ability Effects(Func<AbilityInvocationData, RulesEffect> singleEffectFunc)
        {
            mInstructionBeingConstructed.EffectsFunc = data =>
            {
                var effect = singleEffectFunc(data);
                // A null single effect becomes an empty array, so the function may return null to
                // mean "no effect".
                if (effect == null) return Array.Empty<RulesEffect>();
                return new[] { effect };
            };
            return this;
        }

        /// Valid targets are given a chance to prove they are valid (e.g. ice detection resist)
        /// Used usually like targets by affects:
        ///    .Target(data => data.Generator.RezAndOrientNumberOfIce(data, 3))
        ///        .Effect(data => new RezAndOrientCardsEffect(data, data.ValidSelections)
        public Ability Targets(Func<AbilityInvocationData, TargetDefinition> targets)
        {
            // The single generator is wrapped to ignore the second argument, the previously
            // selected cards.
            mInstructionBeingConstructed.TargetGenerators = new []
            {
                (Func<AbilityInvocationData, List<CardInstance>, TargetDefinition>)((a,b) => targets(a))
            };

            return this;
        }

        /// There are some actions which should consider more than one prerequisite target set: (e.g. make a run)
        /// A valid target must not overselect any future selections, to that determining targets becomes a recursive problem.
        /// The downside is that constructing my targetters in such a manner is difficult
        ///    .Target(data => (data.Generator.IsRunPossible())
        ///    .Target(data => (data.Generator.RezAndOrientNumberOfIce(data, 3))
        ///        .Effect(data => new RezAndOrientCardsEffect(data, data.ValidSelections)
        public Ability Targets(
            params Func<AbilityInvocationData, List<CardInstance>, TargetDefinition>[] targetGenerators)
        {
            // This replaces any generators set by an earlier Targets call on the same instruction.
            mInstructionBeingConstructed.TargetGenerators = targetGenerators;

            return this;
        }

        /// There are some conditions where we cant predict if a subsequent instruction will be able to be performed
        /// Sub-routine commands (or command chains) which exceed a decision node are a known subset
        /// Corp "GainCredit(Max(0, 5 - runner.Credits)) can't be predicted because of the Max clause containing a state-sensitive argument
        /// This tag is heavily discouraged, and should be invoked only in cases where such NCIGS prediction is impossible.
        public Ability NoTargetPrediction()
        {
            mInstructionBeingConstructed.AllowTargetPrediction = false;
            return this;
        }

        public Ability DoesNotAffectNCIGS()
        {
            mInstructionBeingConstructed.CanAffectNCIGS = false;
            return this;
        }

        /// Sometimes completing an instruction will spawn a delayed or granted trigger (e.g. Unbounded Processing Power)
        public Ability RegisterDelayedTrigger(RulesScope duration, Func<Ability> delayedTriggerGenerator)
        {
            // This overwrites EffectsFunc. Effects and RegisterDelayedTrigger on the same
            // instruction replace each other, and the last call wins.
            mInstructionBeingConstructed.EffectsFunc = data =>
                new[] { new SpawnDelayedTriggerEffect(duration, data, delayedTriggerGenerator) };
            return this;
        }

        public Ability ResolutionTimeActions(
            PlayerSide rtaPlayer,
            Func<AbilityInvocationData, AvailableAction[]> resolutionTimeActionsFunc,
            string rtaPrompt = null)
        {
            mInstructionBeingConstructed.ResolutionTimeActionsPlayer = rtaPlayer;
            mInstructionBeingConstructed.ResolutionTimeActionsFunc = resolutionTimeActionsFunc;
            mInstructionBeingConstructed.ResolutionTimeActionsPrompt = rtaPrompt;
            return this;
        }

        /// If there's no player specified, use the controller from the ability
        public Ability ResolutionTimeActions(Func<AbilityInvocationData, AvailableAction[]> resolutionTimeActionsFunc,
            string rtaPrompt = null)
        {
            return ResolutionTimeActions(PlayerSide.None, resolutionTimeActionsFunc, rtaPrompt);
        }

        // A function invoked at the beginning of the ability to set state.
        // e.g. cost function which pays for an ability to continue
        public Ability OnBegin(Action<AbilityInvocationData> onBeginFunc)
        {
            mInstructionBeingConstructed.OnBeginFunc = onBeginFunc;
            return this;
        }

        // A function invoked after RTA to make trace amounts easier to manage
        public Ability OnRta(Action<AbilityInvocationData, AvailableAction> onRtaFunc)
        {
            mInstructionBeingConstructed.OnRtaFunc = onRtaFunc;
            return this;
        }

        /// This instruction ends the effects of this Ability. Move the program-counter by some other instruction
        /// (e.g. Tollbooth moves to a "reroll" step if it rolls a 1 or 2)
        /// This lets us "goto REROLL" after we roll a 1 or 2, and "goto EXECUTE" en lieu of executing a REROLL.
        public Ability Goto(Func<AbilityInvocationData, string> gotoFunc)
        {
            mInstructionBeingConstructed.NextInstructionFunc = gotoFunc;
            return this;
        }

        /// This instruction defines the target of a goto instruction (e.g. "INSTALLED_2" )
        public Ability Label(string label)
        {
            mInstructionBeingConstructed.Label = label;
            return this;
        }

        /// For a multi-instruction ability, don't display a checkpoint for this instruction (e.g. Jak Solo where he will resolve the trace)
        public Ability SupressCheckpoint()
        {
            mInstructionBeingConstructed.ShouldSupressCheckpoint = true;
            return this;
        }

        /// Set up an optional instruction (e.g. net mag, you may trash a card from your hand to gain 1c)
        public Ability Instruction_May(string prompt, PlayerSide choosingPlayer = PlayerSide.None)
        {
            // The May instruction always goes to the top-level list, ignoring any option, mode,
            // loop or nested cost being built.
            var topLevelInstruction = new InstructionDefinition();
            Instructions.Add(topLevelInstruction);
            topLevelInstruction.OptionSelection = new OptionSelectionNode();

            // The choosing player is resolved when the ability is built, so ActivationPlayer has
            // to be called before this for None to pick the right controller.
            if (choosingPlayer == PlayerSide.None)
            {
                topLevelInstruction.OptionSelection.ChoosingPlayer = Controller;
            }
            else
            {
                topLevelInstruction.OptionSelection.ChoosingPlayer = choosingPlayer;
            }

            // Option 0 is the prompt and option 1 is the decline, and the index-based access below
            // depends on this order.
            topLevelInstruction.OptionSelection.Add(prompt);
            topLevelInstruction.OptionSelection.Add("Decline");

            // Just an empty effect
            topLevelInstruction.OptionSelection.Options[1].Instructions.Add(new InstructionDefinition());

            // Calls that follow, such as Effects or Targets, configure the accepting branch until
            // EndMay.
            mInstructionBeingConstructed = new InstructionDefinition();
            topLevelInstruction.OptionSelection.Options[0].Instructions.Add(mInstructionBeingConstructed);
            return this;
        }

        public Ability EndMay()
        {
            mInstructionBeingConstructed = null;
            return this;
        }

        /// Set up a selection between options
        public Ability Options()
        {
            // Controller is read now, so ActivationPlayer must come earlier in the chain.
            return Options(Controller);
        }

        public Ability Options(PlayerSide choosingPlayer)
        {
            Asserts.NotNull(mInstructionBeingConstructed);
            mInstructionBeingConstructed.OptionSelection = new OptionSelectionNode()
            {
                ChoosingPlayer = choosingPlayer
            };
            mOptionsBeingConstructed = mInstructionBeingConstructed.OptionSelection;
            return this;
        }

        public Ability Option(string optionText)
        {
            Asserts.NotNull(mOptionsBeingConstructed);
            mOptionsBeingConstructed.Add(optionText);
            // After setting an option, reset the instruction being constructed to null
            mInstructionBeingConstructed = null;
            return this;
        }

        public Ability Modes()
        {
            return Modes(Controller);
        }

        public Ability Modes(PlayerSide choosingPlayer)
        {
            Asserts.NotNull(mInstructionBeingConstructed);
            mInstructionBeingConstructed.ModeSelection = new ModeSelectionNode()
            {
                ChoosingPlayer = choosingPlayer
            };
            mModesBeingConstructed = mInstructionBeingConstructed.ModeSelection;
            return this;
        }

        public Ability Mode(string optionText)
        {
            Asserts.NotNull(mModesBeingConstructed);
            mModesBeingConstructed.Add(optionText);
            // After setting an option, reset the instruction being constructed to null
            mInstructionBeingConstructed = null;
            return this;
        }

        public Ability SelectionCount(int count)
        {
            // A constant count is wrapped as a function that ignores the invocation data.
            return SelectionCount(_ => count);
        }

        public Ability SelectionCount(Func<AbilityInvocationData, int> selectionCountFunc)
        {
            Asserts.NotNull(mModesBeingConstructed);
            mModesBeingConstructed.SelectionCountFunc = selectionCountFunc;
            return this;
        }

        public Ability Foreach(Func<AbilityInvocationData, List<CardInstance>> collectionFunc)
        {
            Asserts.NotNull(mInstructionBeingConstructed);
            mForeachBeingConstructed = new ForeachLoopNode();
            mForeachBeingConstructed.CollectionFunc = collectionFunc;
            // From here on, each new Instruction call is added to the loop body rather than to the
            // top-level list. For loops below work the same way.
            mInstructionBeingConstructed.ForeachLoop = mForeachBeingConstructed;
            return this;
        }

        public Ability For(Func<AbilityInvocationData, int> countFunc)
        {
            Asserts.NotNull(mInstructionBeingConstructed);
            mForLoopBeingConstructed = new ForLoopNode();
            mForLoopBeingConstructed.CountFunc = countFunc;
            mInstructionBeingConstructed.ForLoop = mForLoopBeingConstructed;
            return this;
        }

        public Ability NestedCost(Func<AbilityInvocationData, NestedCost> costGenerator)
        {
            Asserts.NotNull(mInstructionBeingConstructed);
            mNestedCostBeingConstructed = new NestedCostNode();
            mNestedCostBeingConstructed.NestedCostGenerator = costGenerator;
            mInstructionBeingConstructed.NestedCost = mNestedCostBeingConstructed;
            return this;
        }
        
        public Ability NestedEffectCost(Costs.EffectCost effectCost)
        {
            var innerCost = new Costs
            {
                EffectCosts = new List<Costs.EffectCost>() { effectCost }
            };
            // One NestedCost object is built here and returned by the generator on every
            // invocation, with Side fixed to Controller at build time.
            var nestedCost = new NestedCost
            {
                CostOptions = new[] { innerCost },
                Side = Controller,
                SpendingType = SpendingType.Use,
            };

            Asserts.NotNull(mInstructionBeingConstructed);
            mNestedCostBeingConstructed = new NestedCostNode();
            mNestedCostBeingConstructed.NestedCostGenerator = (data) => nestedCost;
            mInstructionBeingConstructed.NestedCost = mNestedCostBeingConstructed;
            return this;
        }

        public Ability MandatoryNestedCost(Func<AbilityInvocationData, NestedCost> costGenerator)
        {
            Asserts.NotNull(mInstructionBeingConstructed);
            mNestedCostBeingConstructed = new NestedCostNode();
            mNestedCostBeingConstructed.NestedCostGenerator = costGenerator;
            mNestedCostBeingConstructed.IsMandatory = true;
            mInstructionBeingConstructed.NestedCost = mNestedCostBeingConstructed;
            return this;
        }

        public Ability IfPaid()
        {
            Asserts.NotNull(mNestedCostBeingConstructed);
            // IfPaid is accepted only before any branch has been started, so it must come before
            // IfNotPaid.
            Asserts.True(mNestedCostNodeBuilderState == NestedCostBuilderState.None);
            mNestedCostNodeBuilderState = NestedCostBuilderState.ConstructingIfPaid;
            // After setting nested cost state, reset the instruction being constructed to null
            mInstructionBeingConstructed = null;
            return this;
        }

        public Ability IfNotPaid()
        {
            Asserts.NotNull(mNestedCostBeingConstructed);
            // IfNotPaid may follow IfPaid or come alone, but may not be called twice in a row.
            Asserts.True(mNestedCostNodeBuilderState != NestedCostBuilderState.ConstructingIfNotPaid);
            mNestedCostNodeBuilderState = NestedCostBuilderState.ConstructingIfNotPaid;
            // After setting nested cost state, reset the instruction being constructed to null
            mInstructionBeingConstructed = null;
            return this;
        }
    }
}
