using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Netrunner.Engine
{
    public class CardRules
    {
        public CardInstance Card;
        public CardInfo Info;
        public CardRules FlipSideRules;
        public IdGenerator IdGenerator;
        /// <summary>
        /// Stays null until AddAdditionalCost first runs, so readers must handle null as "no
        /// additional costs", unlike AlternativeCosts, which starts as an empty list.
        /// </summary>
        public List<AdditionalCost> AdditionalCosts = null;
        public Func<Costs.XCostContext, bool> XCostFunc;
        public bool RequiresHost;
        public bool ConfirmNoRezBeforeStartOfTurn;
        public Func<CardInstance, bool> CustomConfirmNoRezBeforeStartOfTurnFunc;

        /// <summary>
        /// The generator is invoked once here only to produce the description text, and again
        /// inside the effect lambda each time the ability resolves, so each resolution gets a
        /// freshly built effect.
        /// </summary>
        protected Ability SimpleEffectPaidAbility(Costs activationCost, Func<RulesEffect> simpleEffectGenerator)
        {
            string description = simpleEffectGenerator().ToString();
            return AddPaidAbility(activationCost)
                .Description(description)
                .Instruction().Effects((data) => simpleEffectGenerator());
        }

        /// <summary>
        /// Registers a paid icebreaking ability whose breakable subroutines are limited to the
        /// given subtypes; the same count drives both the instruction and AutoBreak.
        /// </summary>
        protected Ability StandardIcebreakingAbility(string description, Costs cost, int numSubroutinesToBreak, params Subtype[] subtypes)
        {
            return AddPaidAbility(cost).Description(description)
                .Tag(AbilityTag.Icebreaking)
                .IcebreakingConditions(subtypes)
                .Interface()
                .IcebreakingInstruction(numSubroutinesToBreak)
                .AutoBreak(numSubroutinesToBreak);
        }

        /// <summary>
        /// Builds the rules text from the count and subtypes; for example, 1 and one subtype X
        /// gives "Break 1 X subroutine", 3 with X and Y gives "Break up to 3 X or Y subroutines",
        /// and 0 gives "Break any number of X subroutines".
        /// </summary>
        protected Ability StandardIcebreakingAbility(Costs cost, int numSubroutinesToBreak, params Subtype[] subtypes)
        {
            string subroutineString = numSubroutinesToBreak == 1 ? "subroutine" : "subroutines";
            string numberString = "1 ";
            if (numSubroutinesToBreak > 1)
            {
                numberString = String.Format("up to {0} ", numSubroutinesToBreak);
            }
            // Checked after the > 1 branch; 0 never matches it, so the "any number of " text is
            // not overwritten.
            if (numSubroutinesToBreak == 0)
            {
                numberString = "any number of ";
            }
            // Subtypes are joined by their enum ToString names; an empty array leaves a blank
            // between the number and "subroutine".
            string subtypeString = string.Join(" or ", subtypes);
            string description = "Break " + numberString + subtypeString + " " + subroutineString;

            return StandardIcebreakingAbility(description, cost, numSubroutinesToBreak, subtypes);
        }

        protected Ability StandardIcebreakingAbility(int creditCost, int subroutinesToBreak, params Subtype[] subtypes)
        {
            return StandardIcebreakingAbility(Costs.FromCredits(creditCost), subroutinesToBreak, subtypes);
        }

        /// <summary>
        /// Same text rules as the subtype overload, but IcebreakingConditions gets no subtypes and
        /// the text names none, e.g. 2 gives "Break up to 2 subroutines".
        /// </summary>
        protected Ability StandardIcebreakingAbility(Costs cost, int numSubroutinesToBreak)
        {
            string subroutineString = numSubroutinesToBreak == 1 ? "subroutine" : "subroutines";
            string numberString = "1 ";
            if (numSubroutinesToBreak > 1)
            {
                numberString = String.Format("up to {0} ", numSubroutinesToBreak);
            }
            if (numSubroutinesToBreak == 0)
            {
                numberString = "any number of ";
            }
            string description = "Break " + numberString + subroutineString;

            return AddPaidAbility(cost).Description(description)
                .Tag(AbilityTag.Icebreaking)
                .IcebreakingConditions()
                .Interface()
                .IcebreakingInstruction(numSubroutinesToBreak)
                .AutoBreak(numSubroutinesToBreak);
        }

        protected Ability StandardIcebreakingAbility(int creditCost, int subroutinesToBreak)
        {
            return StandardIcebreakingAbility(Costs.FromCredits(creditCost), subroutinesToBreak);
        }

        protected Ability StandardPumpAbility(int credits, int modifier, RulesScope duration = RulesScope.Encounter)
        {
            return StandardPumpAbility(Costs.FromCredits(credits), modifier, duration);
        }

        /// <summary>
        /// The text depends on duration: modifier 2 with Encounter gives "+2 strength.", and with
        /// Run gives "+2 strength for the remainder of this run."; the strength mod targets the
        /// source card, which is read when the ability resolves.
        /// </summary>
        protected Ability StandardPumpAbility(Costs costs, int modifier, RulesScope duration = RulesScope.Encounter)
        {
            return AddPaidAbility(costs)
                .Description(String.Format("+{0} strength{1}.", modifier, duration == RulesScope.Run ? " for the remainder of this run" : ""))
                .Tag(AbilityTag.Pump)
                .Instruction()
                .Effects((data) => StateCreationEffect.CreateStrengthMod(duration, modifier, data.SourceCard));
        }

        /// <summary>
        /// The cost is an effect cost rather than credits: it can be paid only while the Runner has
        /// at least version clicks left, and paying makes the Runner lose that many; with version 2
        /// and 1 click remaining, the ability cannot be paid.
        /// </summary>
        protected Ability PaidAbility_BioroidBreak(int version)
        {
            var ability = AddPaidAbility(new Costs
            {
                EffectCosts = new List<Costs.EffectCost>()
                {
                    new Costs.EffectCost()
                    {
                        CanBePaidFunc = (Costs.EffectCostContext data) => data.GameState.GetRemainingClicks(PlayerSide.Runner) >= version,
                        EffectsFunc = (Costs.EffectCostContext data, List<CardInstance> cards) => new List<RulesEffect>()
                        {
                            new LoseClicksEffect(PlayerSide.Runner, version),
                        },
                    },
                },
            })
            .ActivationPlayer(PlayerSide.Runner)
            .Description($"Lose {version}: Break up to {version} subroutines on this ice.")
            .IcebreakingInstruction(version)
            .Tag(AbilityTag.Icebreaking)
            .IcebreakingConditions();

            // Usable only while this exact card instance is the ice being encountered; reference
            // equality, so another copy of the same card does not count.
            return ability.AbilityCondition((data) => ReferenceEquals(data.SourceCard, data.GameState.EncounteredIce));
        }

        protected Ability Subroutine_TrashOneProgram()
        {
            return AddSubroutineAbility().Description("Trash 1 program")
                .Instruction_TargetAndTrashOneProgram();
        }

        protected Ability Subroutine_EndTheRun()
        {
            return AddSubroutineAbility().Description("End the run")
                .Instruction_EndTheRun();
        }

        protected Ability Subroutine_Damage(int amount, DamageType type, bool preventable = true)
        {
            return AddSubroutineAbility().Description(string.Format("Do {0} {1} damage{2}.", amount, type.ToString().ToLower(), preventable ? "" : " (cannot be prevented)"))
                .Instruction_Damage(amount, type, preventable);
        }

        /// <summary>
        /// Fires on rez and gives 1 bad publicity, with no condition beyond the OnRez trigger.
        /// </summary>
        protected Ability IllicitICE_BadPublicity()
        {
            return AddTriggeredAbility(EventTrigger.OnRez)
            .Instruction()
            .Effects((data) => new BadPublicityEffect(1));
        }

        protected Ability PaidInterruptAbility_PreventDamage(Costs costs, int amount)
        {
            return PaidInterruptAbility_PreventTypedDamage(costs, amount, DamageType.Meat, DamageType.Net, DamageType.Core);
        }

        /// <summary>
        /// The relevance condition makes the interrupt available only when a pending effect is
        /// preventable damage of one of the listed types with ActualAmount above 0;
        /// ValidateAbilityLayout requires interrupt abilities to have a relevance condition.
        /// </summary>
        protected Ability PaidInterruptAbility_PreventTypedDamage(Costs costs, int amount, params DamageType[] preventableTypes)
        {
            return AddPaidInterruptAbility(costs)
                .Description($"Prevent {amount} {string.Join(" or ", preventableTypes)} damage")
                .RelevanceCondition((AbilityInvocationData data, List<RulesEffect> effects) => effects.Any(e => (e is DamageEffect) && (e as DamageEffect).mIsPreventable && preventableTypes.Contains((e as DamageEffect).mType) && (e as DamageEffect).ActualAmount > 0))
                .Instruction()
                .Effects((AbilityInvocationData _) => new PreventDamageEffect(amount, preventableTypes));
        }

        /// <summary>
        /// Relevant only when a pending TagsEffect has ExpectedAmount above 0; the prevent effect
        /// uses the amount argument.
        /// </summary>
        protected Ability PaidInterruptAbility_AvoidTags(Costs costs, int amount)
        {
            return AddPaidInterruptAbility(costs)
                .Description("Avoid receiving 1 tag.")
                .RelevanceCondition((AbilityInvocationData data, List<RulesEffect> effects) => effects.Any(e => (e is TagsEffect) && (e as TagsEffect).ExpectedAmount > 0))
                .Instruction()
                .Effects((AbilityInvocationData data) => new PreventTagsEffect(amount));
        }

        /// <summary>
        /// The counters are moved onto the source card before BecomeLoadedEffect, which pairs with
        /// the Loaded check in WhenCountersEmpty so an empty check does not fire before loading.
        /// </summary>
        protected Ability LoadCounters(EventTrigger trigger, int amount, CounterType type)
        {
            return AddTriggeredAbility(trigger)
                .Instruction()
                .Effects(data => new RulesEffect[] { new MoveCounterEffect(amount, type, null, data.SourceCard), new BecomeLoadedEffect() });
        }

        /// <summary>
        /// Places the credits, then marks the card loaded, which WhenCreditsEmpty requires along
        /// with 0 credits.
        /// </summary>
        protected Ability LoadCredits(EventTrigger trigger, int amount)
        {
            return AddTriggeredAbility(trigger)
                .Instruction()
                .Effects(data => new RulesEffect[] { new PlaceCreditsOnCardEffect(amount, data.SourceCard), new BecomeLoadedEffect() });
        }

        /// <summary>
        /// A static trigger with no instruction yet; callers such as WhenCreditsEmpty_Trash chain
        /// the result. The Loaded requirement keeps a card that has not been loaded from matching
        /// on its starting 0 credits.
        /// </summary>
        protected Ability WhenCreditsEmpty()
        {
            return AddStaticTrigger()
                   .TriggerCondition(data => data.SourceCard.Credits == 0 && data.SourceCard.Loaded);
        }

        /// <summary>
        /// Picks a per-type predicate that reads the matching counter on the source card and also
        /// requires Loaded; a type not listed throws while the card is being defined rather than at
        /// play time.
        /// </summary>
        protected Ability WhenCountersEmpty(CounterType type)
        {
            Func<AbilityInvocationData, bool> predicate = null;
            switch (type)
            {
                case CounterType.Advancement:
                    predicate = data => data.SourceCard.AdvancementTokens == 0 && data.SourceCard.Loaded;
                    break;
                case CounterType.Agenda:
                    predicate = data => data.SourceCard.AgendaCounters == 0 && data.SourceCard.Loaded;
                    break;
                case CounterType.Power:
                    predicate = data => data.SourceCard.PowerCounters == 0 && data.SourceCard.Loaded;
                    break;
                case CounterType.Virus:
                    predicate = data => data.SourceCard.VirusCounters == 0 && data.SourceCard.Loaded;
                    break;
                case CounterType.BadPublicity:
                    predicate = data => data.SourceCard.BadPublicity == 0 && data.SourceCard.Loaded;
                    break;
                default:
                    throw new System.Exception("Unrecognized counter type");
            }

            return AddStaticTrigger()
                   .TriggerCondition(predicate);
        }

        protected Ability WhenCountersEmpty_Trash(CounterType type)
        {
            return WhenCountersEmpty(type).Instruction()
                .Effects(data => new TrashEffect(data.SourceCard, false));
        }
        /// <summary>
        /// Exile zone follows the card's side, so a Runner card goes to RunnerExile and any other
        /// side to CorpExile.
        /// </summary>
        protected Ability WhenCountersEmpty_RemoveFromGame(CounterType type)
        {
            return WhenCountersEmpty(type).Instruction()
                .Effects(data => new MoveCardsEffect(data.SourceCard,
                    data.SourceCard.Info.Side == PlayerSide.Runner ? CardInstanceZoneType.RunnerExile : CardInstanceZoneType.CorpExile, CardMoveType.None));
        }

        protected Ability WhenCreditsEmpty_Trash()
        {
            return WhenCreditsEmpty().Instruction()
                .Effects(data => new TrashEffect(data.SourceCard, false));
        }

        protected void StaticAbility_CanBeAdvanced()
        {
            // The advance permission applies only when the card to advance is the source card
            // itself, compared by reference.
            AddStaticAbility_AlwaysActive(card => new CanBeAdvancedState(pData => ReferenceEquals(pData.CardToAdvance, pData.CardSource)));
        }

        protected void StaticAbility_ModifyOwnStrength(Func<ModifyCardStrengthState.PredicateData, int> modifierFunc)
        {
            // Returns the modifier only for the source card itself and 0 for every other card, so
            // the state never changes other cards' strength.
            AddStaticAbility((card) => new ModifyCardStrengthState(pData => ReferenceEquals(pData.CardToModify, pData.CardSource) ? modifierFunc.Invoke(pData) : 0));
        }

        protected void StaticAbility_StrengthPerAdvancement()
        {
            // Adds 1 strength per advancement token; a card with 3 tokens gets +3 and one with
            // none gets +0.
            StaticAbility_ModifyOwnStrength((pData) => pData.CardSource.AdvancementTokens);
        }

        protected void StaticAbility_RevealWhileAccessed()
        {
            AddStaticAbility_AlwaysActive(card => new RevealedWhileAccessedState());
        }

        /// <summary>
        /// Both trigger conditions apply: the psi game must have been started by an ability whose
        /// source card is this card, and the two credit amounts spent must differ, e.g. 1 against
        /// 2.
        /// </summary>
        protected Ability TriggeredAbility_ThisCard_PsiDifferent()
        {
            return AddTriggeredAbility(EventTrigger.OnPsiRevealed)
                .TriggerCondition(data => ReferenceEquals(data.TriggerParameters.EffectSource.AbilitySource.Data.SourceCard, data.SourceCard))
                .TriggerCondition(data => data.TriggerParameters.CorpCreditsSpent != data.TriggerParameters.RunnerCreditsSpent);
        }

        protected Ability TriggeredAbility_ThisCard_PsiSame()
        {
            return AddTriggeredAbility(EventTrigger.OnPsiRevealed)
                .TriggerCondition(data => ReferenceEquals(data.TriggerParameters.EffectSource.AbilitySource.Data.SourceCard, data.SourceCard))
                .TriggerCondition(data => data.TriggerParameters.CorpCreditsSpent == data.TriggerParameters.RunnerCreditsSpent);
        }

        /// <summary>
        /// Unlike the ThisCard variant, there is no source check, so any psi game with equal
        /// spending fires it.
        /// </summary>
        protected Ability TriggeredAbility_PsiSame()
        {
            return AddTriggeredAbility(EventTrigger.OnPsiRevealed)
                .TriggerCondition(data => data.TriggerParameters.CorpCreditsSpent == data.TriggerParameters.RunnerCreditsSpent);
        }

        /// <summary>
        /// Counts advancement tokens beyond the final advancement cost on the card as it was when
        /// scored; 5 tokens against a cost of 3 with amount 1 gives 2 agenda counters, and too few
        /// tokens clamp to 0 instead of going negative.
        /// </summary>
        protected Ability Dividends(int amount)
        {
            return AddTriggeredAbility(EventTrigger.OnScore)
                .Instruction()
                .Effects(data =>
                {
                    int excessAdvancements = data.TriggerParameters.OriginalCard.AdvancementTokens - data.TriggerParameters.OriginalCard.GetFinalAdvancementCost();
                    return new PlaceAgendaCounterEffect(amount * Math.Max(0, excessAdvancements));
                });
        }

        /// <summary>
        /// Adds an extra one-click play cost only to events and operations; any other card type
        /// gets nothing.
        /// </summary>
        protected void AdditionalCost_Double()
        {
            if (Info.Type == CardType.Event)
            {
                AddAdditionalCost("As an additional cost to play this event, spend a Click.", SpendingType.Play, Costs.ONE_CLICK);
            }
            if (Info.Type == CardType.Operation)
            {
                AddAdditionalCost("As an additional cost to play this operation, spend a Click.", SpendingType.Play, Costs.ONE_CLICK);
            }
        }

        /// <summary>
        /// Adds an extra two-click play cost only to events and operations; any other card type
        /// gets nothing.
        /// </summary>
        protected void AdditionalCost_Triple()
        {
            if (Info.Type == CardType.Event)
            {
                AddAdditionalCost("As an additional cost to play this event, spend a Click, Click.", SpendingType.Play, new Costs { Clicks = 2 });
            }
            if (Info.Type == CardType.Operation)
            {
                AddAdditionalCost("As an additional cost to play this operation, spend Click, Click.", SpendingType.Play, new Costs { Clicks = 2 });
            }
        }

        protected void PlayRestriction_CanRun()
        {
            // Playable only if at least one server can currently be run on; with no servers, Any
            // returns false and play is blocked.
            AddPlayCondition((data) => data.GameState.Servers.Any(server => data.GameState.CanRun(server)));
        }

        protected void PlayRestriction_NoActiveLockdown()
        {
            // Blocks play while any card with the Lockdown subtype sits in the event/operation
            // play zone.
            AddPlayCondition((data) => !data.GameState.AllCardInstances.Any(c => c.Zone == CardInstanceZoneType.EventOpPlayZone && c.Info.SubTypes.Contains(Subtype.Lockdown)));
        }

        /// <summary>
        /// These getters return the live lists, not copies, so changes made by callers change the
        /// card's rules.
        /// </summary>
        public List<Ability> GetPrintedPaidAbilities()
        {
            return mPaidAbilities;
        }

        public List<Ability> GetPrintedSubroutines()
        {
            return mSubroutines;
        }

        public List<Ability> GetPlayAbilities()
        {
            return mPlayAbilities;
        }

        public List<Ability> GetTriggeredAbilities()
        {
            return mTriggeredAbilities;
        }

        public List<Ability> GetTriggeredInterruptAbilities()
        {
            return mTriggeredInterruptAbilities;
        }

        public List<Ability> GetPaidInterruptAbilities()
        {
            return mPaidInterruptAbilities;
        }

        public List<ReplacementEffect> GetReplacementEffects()
        {
            return mReplacementEffects;
        }

        public List<StaticAbility> GetStaticAbilities()
        {
            return mStaticAbilities;
        }

        public List<Func<AbilityInvocationData, bool>> GetPlayOrInstallConditions()
        {
            return mPlayOrInstallConditions;
        }

        /// <summary>
        /// Empty hook that derived rules can override; the base does nothing.
        /// </summary>
        public virtual void OnInstantiate()
        {
            
        }

        /// <summary>
        /// Gives this object's abilities the ids of the matching abilities in rulesToCopy, list by
        /// list. It covers the six lists below; static triggered abilities, static abilities and
        /// replacement effects keep their own ids.
        /// </summary>
        public void CopyIdsFrom(CardRules rulesToCopy)
        {
            CopyAbilityIds(rulesToCopy.mPaidAbilities, mPaidAbilities);
            CopyAbilityIds(rulesToCopy.mSubroutines, mSubroutines);
            CopyAbilityIds(rulesToCopy.mPlayAbilities, mPlayAbilities);
            CopyAbilityIds(rulesToCopy.mTriggeredAbilities, mTriggeredAbilities);
            CopyAbilityIds(rulesToCopy.mTriggeredInterruptAbilities, mTriggeredInterruptAbilities);
            CopyAbilityIds(rulesToCopy.mPaidInterruptAbilities, mPaidInterruptAbilities);
        }

        /// <summary>
        /// Matches by position, so both lists must have the same length and be built in the same
        /// order; with src ids [10, 11] and dst ids [20, 21], dst ends as [10, 11].
        /// </summary>
        private void CopyAbilityIds(List<Ability> src, List<Ability> dst)
        {
            Asserts.True(src.Count == dst.Count);
            for (var i = 0; i< src.Count; ++i)
            {
                dst[i].AbilityId = src[i].AbilityId;
            }
        }

        /// <summary>
        /// allAbilities is a lazy LINQ query over the live lists, so each Contains below enumerates
        /// all of them again.
        /// </summary>
        public void ValidateAbilityLayout()
        {
            var allAbilities = mTriggeredAbilities.Concat(mPaidAbilities)
                .Concat(mStaticTriggeredAbilities)
                .Concat(mPlayAbilities)
                .Concat(mSubroutines)
                .Concat(mTriggeredInterruptAbilities)
                .Concat(mPaidInterruptAbilities);

            foreach (var ability in allAbilities)
            {
                foreach (var instructionDef in ability.Instructions)
                {
                    // An optional nested cost must say what happens if it is paid, if it is not,
                    // or both.
                    if (instructionDef.NestedCost != null && !instructionDef.NestedCost.IsMandatory)
                    {
                        Asserts.True(instructionDef.NestedCost.IfPaidInstructions != null || instructionDef.NestedCost.IfNotPaidInstructions != null);
                    }
                }
                // Interrupts, whether paid or triggered, must carry a relevance condition, and no
                // other ability may have one.
                var isInterrupt = mPaidInterruptAbilities.Contains(ability) || mTriggeredInterruptAbilities.Contains(ability);
                var hasRelevance = ability.AbilityRelevanceFunc != null;
                Asserts.True(isInterrupt == hasRelevance, "Interrupt abilities must have a relevance condition and others must not");

                // A linked ability must be marked as linked and must be reachable only through its
                // owner, not through the card's own lists, which is why the CreateIndependent*
                // factories exist.
                if (ability.AbilityLinkedToThis != null)
                {
                    Asserts.True(ability.AbilityLinkedToThis.IsLinkedAbility);
                    Asserts.True(!allAbilities.Contains(ability.AbilityLinkedToThis), "Linked abilities should not exist directly on the card");
                }
            }
        }

        /// <summary>
        /// Checks each static triggered ability against this card instance and hands the ones whose
        /// conditions hold to the timing engine.
        /// </summary>
        public void SpawnStateBasedTriggers(CardInstance cardInstance)
        {
            foreach (var ability in mStaticTriggeredAbilities)
            {
                // Builds fresh invocation data per ability so SourceAbility matches the ability
                // being checked.
                var abilityInvocationData = new AbilityInvocationData(cardInstance.GameState, cardInstance.TimingEngine)
                {
                    SourceCard = cardInstance,
                    SourceAbility = ability,
                };
                // All is true for an ability with no trigger conditions, so such an ability
                // depends only on the second check; both checks run even when the first fails.
                var triggerFuncsTrue = ability.TriggerConditionFuncs.All(func => func.Invoke(abilityInvocationData));
                var halfAssedNcigsConditionsTrue = ability.MeetsHalfAssedNCIGSConditions(abilityInvocationData);
                if (triggerFuncsTrue && halfAssedNcigsConditionsTrue)
                {
                    cardInstance.TimingEngine.TryToAddStaticTriggerActivation(ability, abilityInvocationData);
                }
            }
        }

        /// <summary>
        /// Registers the ability on the card; CreateIndependentTriggeredAbility builds the same
        /// thing without registering it.
        /// </summary>
        protected Ability AddTriggeredAbility(params EventTrigger[] triggers)
        {
            var ability = CreateIndependentTriggeredAbility(triggers);
            mTriggeredAbilities.Add(ability);
            return ability;
        }

        /// <summary>
        /// Not added to any list, for abilities held elsewhere, such as linked abilities; it still
        /// uses an id, so later ids shift.
        /// </summary>
        protected Ability CreateIndependentTriggeredAbility(params EventTrigger[] triggers)
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Triggered,
                Triggers = triggers,
                AbilityId = IdGenerator.GetNextId(),
                Controller = this.Info.Side
            };
            return ability;
        }

        protected Ability AddPlayAbility()
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Play,
                AbilityId = IdGenerator.GetNextId(),
                Controller = this.Info.Side
            };
            mPlayAbilities.Add(ability);
            return ability;
        }

        protected Ability AddSubroutineAbility()
        {
            var ability = CreateIndependentSubroutineAbility();
            mSubroutines.Add(ability);
            return ability;
        }

        /// <summary>
        /// Inserting shifts later subroutines by one, which also changes the positional pairing
        /// used by CopyIdsFrom.
        /// </summary>
        protected Ability AddSubroutineAbility_AtIndex(int index)
        {
            var ability = CreateIndependentSubroutineAbility();
            mSubroutines.Insert(index, ability);
            return ability;
        }

        protected Ability AddSubroutineAbility(string description)
        {
            return AddSubroutineAbility().Description(description);
        }

        protected Ability CreateIndependentSubroutineAbility()
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Subroutine,
                AbilityId = IdGenerator.GetNextId(),
                Controller = this.Info.Side
            };
            return ability;
        }

        /// <summary>
        /// Static triggers are not fired by events; SpawnStateBasedTriggers polls their conditions.
        /// </summary>
        protected Ability AddStaticTrigger()
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.StaticTrigger,
                AbilityId = IdGenerator.GetNextId(),
                Controller = this.Info.Side
            };
            mStaticTriggeredAbilities.Add(ability);
            return ability;
        }

        protected Ability AddPaidAbility(Costs costs)
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Paid,
                ActivationCost = costs,
                AbilityId = IdGenerator.GetNextId(),
                Controller = this.Info.Side
            };
            mPaidAbilities.Add(ability);
            return ability;
        }

        /// <summary>
        /// Same as AddPaidAbility but unregistered, for abilities held outside the card's lists.
        /// </summary>
        protected Ability CreateIndependentPaidAbility(Costs costs)
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Paid,
                ActivationCost = costs,
                AbilityId = IdGenerator.GetNextId(),
                Controller = this.Info.Side
            };
            return ability;
        }

        protected Ability AddPaidInterruptAbility(Costs costs)
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Paid,
                IsInterrupt = true,
                ActivationCost = costs,
                AbilityId = IdGenerator.GetNextId(),
                Controller = this.Info.Side
            };
            mPaidInterruptAbilities.Add(ability);
            return ability;
        }

        protected Ability AddTriggeredInterruptAbility()
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Triggered,
                IsInterrupt = true,
                AbilityId = IdGenerator.GetNextId(),
                Controller = this.Info.Side
            };
            mTriggeredInterruptAbilities.Add(ability);
            return ability;
        }

        /// <summary>
        /// Delayed triggers are created but not registered on the card; the default persistence
        /// fires once.
        /// </summary>
        protected Ability CreateDelayedTrigger(EventTrigger trigger, TriggerPersistence triggerPersistence = TriggerPersistence.FireOnce)
        {
            return CreateDelayedTrigger(new[] { trigger }, triggerPersistence);
        }
        protected Ability CreateDelayedTrigger(params EventTrigger[] triggers)
        {
            return CreateDelayedTrigger(triggers, TriggerPersistence.FireOnce);
        }

        protected Ability CreateDelayedTrigger(EventTrigger[] triggers, TriggerPersistence triggerPersistence = TriggerPersistence.FireOnce)
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Triggered,
                Triggers = triggers,
                AbilityId = IdGenerator.GetNextId(),
                DelayedTriggerPersistence = triggerPersistence,
                Controller = this.Info.Side
            };
            return ability;
        }

        /// <summary>
        /// An interrupt with no event triggers, relevant only when a pending BreachServerEffect
        /// belongs to a run; when it resolves, its effect replaces the breach. It is not registered
        /// on the card.
        /// </summary>
        protected Ability CreateBreachReplacementTrigger()
        {
            var ability = new Ability(this)
            {
                AbilityType = AbilityType.Triggered,
                Triggers = new EventTrigger[0], // no triggers
                AbilityId = IdGenerator.GetNextId(),
                IsInterrupt = true,
                Controller = this.Info.Side,
            };
            ability.RelevanceCondition((data, effects) => effects.Any(eff => eff is BreachServerEffect && (eff as BreachServerEffect).Run != null))
                   .Instruction()
                   .Effects(data => new ReplaceBreachEffect());
            return ability;
        }

        /// <summary>
        /// AlwaysActive is set true here and false in AddStaticAbility; both add to the same list.
        /// </summary>
        protected StaticAbility AddStaticAbility_AlwaysActive(Func<CardInstance, StateEffect> stateEffectGenerator)
        {
            StaticAbility ability = new StaticAbility()
            {
                StateEffectGenerator = stateEffectGenerator,
                AlwaysActive = true,
            };
            mStaticAbilities.Add(ability);
            return ability;
        }

        protected StaticAbility AddStaticAbility(Func<CardInstance, StateEffect> stateEffectGenerator)
        {
            StaticAbility ability = new StaticAbility()
            {
                StateEffectGenerator = stateEffectGenerator,
                AlwaysActive = false,
            };
            mStaticAbilities.Add(ability);
            return ability;
        }

        /// <summary>
        /// Each call makes a new StateEffect per static ability, gives it a fresh id from
        /// IdGenerator, ties it to this card instance and adds it, so calling twice for the same
        /// instance adds a second set.
        /// </summary>
        public void SpawnStaticAbilityEffects(CardInstance cardInstance)
        {
            foreach (var ability in mStaticAbilities)
            {
                StateEffect effect = ability.StateEffectGenerator(cardInstance);
                effect.GameState = cardInstance.GameState;
                effect.TimingEngine = cardInstance.TimingEngine;
                effect.StateID = IdGenerator.GetNextId();
                effect.Owner = cardInstance;
                effect.StaticAbilitySource = ability;
                cardInstance.StateEffects.Add(effect);
            }
        }

        /// <summary>
        /// SourceCard takes the value of Card at the time of the call, so Card must be set before
        /// this runs.
        /// </summary>
        protected void AddReplacementEffectAbility(ReplacementEffect.ReplacementDelegate replacementFunc)
        {
            mReplacementEffects.Add(new ReplacementEffect
            {
                EffectReplacementFunc = replacementFunc,
                SourceCard = this.Card,
                SourceAbility = null,
            });
        }
        
        /// <summary>
        /// Play and install conditions share one list, so the engine cannot tell which helper added
        /// a condition.
        /// </summary>
        protected void AddPlayCondition(Func<AbilityInvocationData, bool> playCondition)
        {
            mPlayOrInstallConditions.Add(playCondition);
        }
        protected void AddInstallCondition(Func<AbilityInvocationData, bool> playCondition)
        {
            mPlayOrInstallConditions.Add(playCondition);
        }

        /// <summary>
        /// Only creates the flip side's rules; it sets none of their fields, so Card, Info and
        /// IdGenerator stay at their defaults here.
        /// </summary>
        protected void AddFlipSideRules<T>() where T:CardRules, new()
        {
            FlipSideRules = new T();
        }

        public virtual void DoPregameSetup(CardInstance card)
        {

        }

        public virtual void DoHackySubroutineModification(CardInstance card)
        {

        }

        /// <summary>
        /// Default rules: installable anywhere, cannot host or be hosted, no host capacity and no
        /// recurring credits; derived rules override these as needed.
        /// </summary>
        public virtual bool CanInstall(Server target)
        {
            return true;
        }

        public virtual bool CanBeInstalledToHost(CardInstance targetHost)
        {
            return false;
        }

        public virtual bool CanHostCard(CardInstance thisCard, CardInstance target)
        {
            return false;
        }

        public virtual int GetHostedInstallCostModifier(CardInstance cardBeingInstalled)
        {
            return 0;
        }

        public virtual bool CannotHostCard(CardInstance card)
        {
            return false;
        }

        public virtual bool OverHostLimit(List<CardInstance> hostedcards)
        {
            return false;
        }

        public virtual int GetHostCapacity()
        {
            return 0;
        }

        public virtual int GetHostMUCapacity()
        {
            return 0;
        }

        public virtual int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 0;
        }

        /// <summary>
        /// Default deck limit of 3 copies unless overridden.
        /// </summary>
        public virtual int GetLimitPerDeck()
        {
            return 3;
        }

        /// <summary>
        /// Creates the list on first use with capacity 1.
        /// </summary>
        protected void AddAdditionalCost(string text, SpendingType type, Costs costs)
        {
            if (AdditionalCosts == null)
            {
                AdditionalCosts = new List<AdditionalCost>(1);
            }
            AdditionalCosts.Add(new AdditionalCost(text, type, costs));
        } 

        protected void AddAlternativeCost(string text, SpendingType type, Costs alternative)
        {
            AlternativeCosts.Add(new AlternativeCost(text, type, alternative));
        }

        public List<AlternativeCost> AlternativeCosts = new List<AlternativeCost>();

        /// <summary>
        /// Per-kind ability stores filled by the factories above, in definition order; that order
        /// is what CopyIdsFrom pairs by.
        /// </summary>
        private List<Ability> mTriggeredAbilities = new List<Ability>();
        private List<Ability> mPaidAbilities = new List<Ability>();
        private List<Ability> mStaticTriggeredAbilities = new List<Ability>();
        private List<Ability> mPlayAbilities = new List<Ability>();
        private List<Ability> mSubroutines = new List<Ability>();
        private List<Ability> mTriggeredInterruptAbilities = new List<Ability>();
        private List<Ability> mPaidInterruptAbilities = new List<Ability>();
        private List<StaticAbility> mStaticAbilities = new List<StaticAbility>();
        private List<Func<AbilityInvocationData, bool>> mPlayOrInstallConditions = new List<Func<AbilityInvocationData, bool>>();
        private List<ReplacementEffect> mReplacementEffects = new List<ReplacementEffect>();
    }
}
