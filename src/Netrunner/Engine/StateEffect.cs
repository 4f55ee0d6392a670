/*
 * Defines the engine's rule-changing effects: an abstract base class with many virtual query
 * methods, each returning the answer of an effect that changes nothing, and small subclasses that
 * each override one or two of those queries. A query is called with the card, server, side or
 * ability being asked about. An override answers either from its own fields or by building a
 * nested PredicateData from the effect's Owner, AbilityActivationSource, GameState and sometimes
 * TimingEngine, then passing it to a delegate given at construction. Convert makes a shallow clone
 * for a ConversionContext, registers the pair, remaps Owner and the activation, takes the
 * context's GameState and TimingEngine, and then lets PostConvert fix subclass references. These
 * shared fields are read when a query runs, not when the effect is built, so a clone answers from
 * its own context.
 */
using System;
using System.Collections.Generic;

namespace Netrunner.Engine
{
    /// <summary>
    /// Pairs a set of subroutine abilities with a count; GetMaxSubBreaksFromSet returns a list of
    /// these, and the base returns null to add none.
    /// </summary>
    public class MaxSubBreaksFromSet
    {
        public List<Ability> SubsInSet;
        public int MaxToBreak;
    }

    /// <summary>
    /// Groups a list of excluded cards with a MaxTotalAccesses count; GetAccessRestrictons and
    /// AccessRestrictionState return lists of these.
    /// </summary>
    public class AccessRestriction
    {
        /// <summary>
        /// Starts as an empty list, so a new restriction has no exclusions rather than a null list;
        /// MaxTotalAccesses stays 0 unless it is set.
        /// </summary>
        public List<CardInstance> Exclusions = new List<CardInstance>();
        public int MaxTotalAccesses;
    }

    /// <summary>
    /// Each virtual query below returns a neutral answer, so a subclass overrides only the queries
    /// it changes and stays neutral in all others.
    /// </summary>
    public abstract class StateEffect
    {
        /// <summary>
        /// Card the effect comes from. Many overrides answer only when the queried card is this
        /// one, and delegate-based ones pass it as CardSource. Convert replaces it with the
        /// matching card of the target context.
        /// </summary>
        public CardInstance Owner;

        /// <summary>
        /// Convert carries this to the clone by reference and does not remap it.
        /// </summary>
        public StaticAbility StaticAbilitySource;

        /// <summary>
        /// Like StaticAbilitySource, copied to a clone unchanged; PreventsScopeRemoval receives a
        /// scope as an argument instead of reading this field.
        /// </summary>
        public RulesScope Scope;
        /// <summary>
        /// Replaced by the context's GameState in Convert, and read by delegate-based overrides
        /// each time they are queried.
        /// </summary>
        public CGameState GameState;
        public TimingEngine TimingEngine;
        /// <summary>
        /// Passed to delegates as SourceAbility or AbilityActivationSource; Convert looks up its
        /// counterpart in the context.
        /// </summary>
        public AbilityActivation AbilityActivationSource;

        /// <summary>
        /// Defaults to -1; no code here assigns another value.
        /// </summary>
        public int StateID = -1;

        /// <summary>
        /// No member here reads it; Convert carries the same delegate reference to the clone.
        /// </summary>
        public Func<AbilityInvocationData, bool> StateBasedExpirationFunc;

        /// <summary>
        /// Clones the state effect into the given conversion context.  Derived types adjust the clone in PostConvert
        /// </summary>
        public StateEffect Convert(ConversionContext context)
        {
            // MemberwiseClone copies every field shallowly, including a subclass's private fields,
            // so delegates, lists and other references stay shared with the original until they
            // are reassigned below or in PostConvert.
            StateEffect converted = (StateEffect)this.MemberwiseClone();
            // Records the original-to-clone pair in the context before any field of the clone is
            // remapped.
            context.AddStateEffect(this, converted);

            // Owner and the activation are looked up in the context rather than kept, so the clone
            // points at that context's objects; GameState and TimingEngine are taken from the
            // context directly.
            converted.Owner = context.GetCardInstance(this.Owner);
            converted.AbilityActivationSource = context.GetAbilityActivation(AbilityActivationSource);
            converted.GameState = context.GameState;
            converted.TimingEngine = context.TimingEngine;

            // Called on the original with the clone as argument, so an override reads its own
            // fields through this and writes remapped values into converted, as
            // GrantAbilityRulesState does for Target.
            this.PostConvert(converted, context);

            return converted;
        }

        /// <summary>
        /// Hook for subclasses whose fields refer to context objects; the base does nothing, so
        /// such fields stay shared with the original.
        /// </summary>
        protected virtual void PostConvert(StateEffect converted, ConversionContext context)
        {
        }

        #region StateEffect Methods

        /// <summary>
        /// Returns 0, meaning no change; the same neutral default holds for each int modifier query
        /// in this region.
        /// </summary>
        public virtual int GetStrengthModifier(CardInstance context)
        {
            return 0;
        }

        public virtual int GetCostModifier(CardInstance context)
        {
            return 0;
        }

        public virtual int GetClickCostModifier(CardInstance context)
        {
            return 0;
        }

        /// <summary>
        /// Overload for an ability's cost rather than a card's cost; ModifyAbilityCostState
        /// overrides this one, while ModifyCardCostState overrides the one-card form.
        /// </summary>
        public virtual int GetCostModifier(Ability abilityToModify, CardInstance cardWithAbilityToModify)
        {
            return 0;
        }

        public virtual int GetTrashCostModifier(CardInstance context)
        {
            return 0;
        }

        public virtual int GetAdvanceCostModifier(CardInstance context)
        {
            return 0;
        }

        public virtual int GetDamageModifier(CardInstance context, DamageType type)
        {
            return 0;
        }

        /// <summary>
        /// Not virtual, so no subclass can change its answer; it returns 0 in every case.
        /// </summary>
        public int LiterallyZero(CardInstance context)
        {
            return 0;
        }

        public virtual int GetMemoryCostModifier(CardInstance context)
        {
            return 0;
        }

        public virtual int GetInfluenceModifier(CardInstance context)
        {
            return 0;
        }

        /// <summary>
        /// Takes no card, so an override applies whichever card is asked about;
        /// GetMemoryModifierSubtype supplies a subtype to pair with this value.
        /// </summary>
        public virtual int GetMemoryModifier()
        {
            return 0;
        }

        public virtual int GetBaseLinkModifier()
        {
            return 0;
        }

        /// <summary>
        /// Receives the breached server so an override can give a different amount per server, as
        /// the ModifyAccessAmountState factories do.
        /// </summary>
        public virtual int GetAccessModifier(Server breachedServer)
        {
            return 0;
        }

        public virtual int GetTotalAccessReduction()
        {
            return 0;
        }

        /// <summary>
        /// Null means this effect sets no maximum; a subclass returns a number to cap accesses, as
        /// CannotAccessMoreThanState does.
        /// </summary>
        public virtual int? GetTotalAccessMaximum()
        {
            return null;
        }

        /// <summary>
        /// Null means this effect sets no draw limit for the given side.
        /// </summary>
        public virtual int? GetDrawLimitThisTurn(PlayerSide player)
        {
            return null;
        }

        public virtual int GetBadPublicityModifier()
        {
            return 0;
        }

        public virtual int GetVirusCountersConsideredHosted()
        {
            return 0;
        }

        public virtual int GetClickModifier(PlayerSide side)
        {
            return 0;
        }

        public virtual int GetMaxHandSizeModifier(PlayerSide side)
        {
            return 0;
        }

        public virtual int GetStartingHandSizeModifier(PlayerSide side)
        {
            return 0;
        }

        public virtual int GetWinningTotalModifier(PlayerSide side)
        {
            return 0;
        }

        public virtual int GetAgendaPointModifier(CardInstance context)
        {
            return 0;
        }

        /// <summary>
        /// Null means this effect does not set the agenda's points, which differs from a modifier
        /// of 0 returned by GetAgendaPointModifier.
        /// </summary>
        public virtual int? GetAgendaPointSetValue(CardInstance context, PlayerSide side)
        {
            return null;
        }

        /// <summary>
        /// Subtype.None is the default returned alongside GetMemoryModifier.
        /// </summary>
        public virtual Subtype GetMemoryModifierSubtype()
        {
            return Subtype.None;
        }

        /// <summary>
        /// List queries return null when the effect adds nothing; some overrides return an empty
        /// list instead, as AddAdditionalCostState does, so both shapes reach callers.
        /// </summary>
        public virtual List<AdditionalCost> GetAdditionalCostModifier(CardInstance context, Server server)
        {
            return null;
        }

        public virtual List<Subtype> GetAdditionalSubtypesModifier(CardInstance context)
        {
            return null;
        }

        public virtual List<Ability> GetGrantedPaidAbilities(CardInstance candidate)
        {
            return null;
        }

        public virtual List<Ability> GetGrantedTriggeredAbilities(CardInstance candidate)
        {
            return null;
        }

        public virtual List<CardInstance> GetExtraCardsForPlayOrInstall()
        {
            return null;
        }

        /// <summary>
        /// Bool queries default to the answer of an effect that neither allows nor forbids
        /// anything: Can queries return true, while Prohibit, Must and grant-style queries return
        /// false.
        /// </summary>
        public virtual bool CardCostsZeroInfluence(CardInstance ci)
        {
            return false;
        }

        public virtual bool IsDeckLegal(PlayerSide playerside)
        {
            return true;
        }

        public virtual bool IsRunnerTagged()
        {
            return false;
        }

        public virtual bool CanRun(Server targetServer)
        {
            return true;
        }

        public virtual bool ProhibitRez(CardInstance context)
        {
            return false;
        }

        public virtual bool CanSpendAmountOfCredits(PlayerSide side, int amount)
        {
            return true;
        }

        public virtual bool CanSteal(CardInstance context)
        {
            return true;
        }

        public virtual bool ProhibitTrash(CardInstance context)
        {
            return false;
        }

        public virtual bool ProhibitScore(CardInstance context)
        {
            return false;
        }

        public virtual bool CannotForfeit(CardInstance context)
        {
            return false;
        }

        public virtual bool CanJackOut()
        {
            return true;
        }

        public virtual bool ProhibitSubroutineBreak(CardInstance ice, CardInstance icebreaker, Ability subroutineToBreak)
        {
            return false;
        }

        public virtual bool ProhibitBypass(CardInstance context)
        {
            return false;
        }

        public virtual bool CanAccess(CardInstance context)
        {
            return true;
        }

        public virtual bool CanClickToAdvance()
        {
            return true;
        }

        public virtual bool CanInstallAgendasFaceup()
        {
            return false;
        }

        public virtual bool MustInstallFaceup(CardInstance card)
        {
            return false;
        }

        public virtual bool ProhibitInstallToServer(CardInstance context, Server target)
        {
            return false;
        }

        public virtual bool PreventAllDamage(DamageType type)
        {
            return false;
        }

        public virtual bool StrengthCannotBeLowered(CardInstance context)
        {
            return false;
        }

        public virtual bool CountMemoryCost(CardInstance context)
        {
            return true;
        }

        public virtual bool IgnoreAgendaAssetRestriction()
        {
            return false;
        }

        public virtual bool IgnoreAllAdditionalCosts(CardInstance context)
        {
            return false;
        }

        public virtual bool IsAdvancingExplicitlyAllowed(CardInstance cardToAdvance)
        {
            return false;
        }

        public virtual bool LosesAllAbilities(CardInstance candidate)
        {
            return false;
        }

        public virtual bool IsAbilityActivationProhibited(PlayerSide playerSide, CardInstance desiredCard, Ability desiredAbility)
        {
            return false;
        }

        /// <summary>
        /// The three CanPayForExpenditure queries answer false unless overridden; none of the
        /// subclasses here overrides them.
        /// </summary>
        public virtual bool CanPayForExpenditure_Card(SpendingType type, CardInstance target, Ability ability)
        {
            return false;
        }

        public virtual bool CanPayForExpenditure_Ability(SpendingType type, Ability ability)
        {
            return false;
        }

        public virtual bool CanPayForExpenditure_TypeOnly(SpendingType type)
        {
            return false;
        }

        /// <summary>
        /// Defaults to false, the opposite polarity of ProhibitRez, so an effect neither allows nor
        /// prohibits a rez unless it overrides one of the two.
        /// </summary>
        public virtual bool AllowRez(CardInstance cardToRez)
        {
            return false;
        }

        public virtual bool CanRunBeDeclaredSuccessful(Run run)
        {
            return true;
        }

        public virtual bool CanEndTheRun(CardInstance ice)
        {
            return true;
        }

        /// <summary>
        /// PlayerSide.None means this effect does not override who chooses.
        /// </summary>
        public virtual PlayerSide GetPlayerToChooseOverride()
        {
            return PlayerSide.None;
        }

        public virtual List<MaxSubBreaksFromSet> GetMaxSubBreaksFromSet(CardInstance ice)
        {
            return null;
        }

        public virtual Ability GetReplacementSubroutine(Ability ability)
        {
            return null;
        }

        public virtual bool IsRevealed(CardInstance card)
        {
            return false;
        }

        /// <summary>
        /// Given the scope being removed and another effect; false means this effect does not keep
        /// that scope from being removed.
        /// </summary>
        public virtual bool PreventsScopeRemoval(RulesScope scopeBeingRemoved, StateEffect effectCandidate)
        {
            return false;
        }

        public virtual List<AccessRestriction> GetAccessRestrictons()
        {
            return null;
        }

        #endregion
    }

    #region Derived Effect classes

    /// <summary>
    /// Fixed strength change for Owner only; e.g. with Modifier 2, GetStrengthModifier(Owner)
    /// returns 2 and any other card gets 0.
    /// </summary>
    public class StrengthModifierState : StateEffect
    {
        public StrengthModifierState(Int32 modifier)
            : base()
        {
            this.Modifier = modifier;
        }

        /// <summary>
        /// The private setter means only the constructor sets it, and Convert carries the value to
        /// the clone.
        /// </summary>
        public Int32 Modifier { get; private set; }

        public override Int32 GetStrengthModifier(CardInstance context)
        {
            // Compared with Owner, which Convert remaps, so a clone answers for the matching card
            // of its own context.
            if (context != this.Owner)
            {
                return 0;
            }

            return this.Modifier;
        }
    }

    /// <summary>
    /// Adds a fixed set of subtypes to Owner only.
    /// </summary>
    public class SubtypeModiferState : StateEffect
    {
        /// <summary>
        /// Wraps the single subtype in a list and chains to the list constructor.
        /// </summary>
        public SubtypeModiferState(Subtype subtype)
            : this(new List<Subtype>() { subtype })
        {
        }

        /// <summary>
        /// Initialized before either constructor body runs, so AddRange always has a list; AddRange
        /// copies the elements, so later changes to the caller's list don't reach this one.
        /// </summary>
        List<Subtype> mSubtypes = new List<Subtype>();
        public SubtypeModiferState(List<Subtype> subtypes)
            : base()
        {
            mSubtypes.AddRange(subtypes);
        }

        public override List<Subtype> GetAdditionalSubtypesModifier(CardInstance context)
        {
            if (context != this.Owner)
            {
                return null;
            }

            // Returns the stored list itself, not a copy, and Convert's shallow clone shares the
            // same list, so a caller that changes it changes both effects.
            return mSubtypes;
        }
    }

    /// <summary>
    /// Memory change that ignores which card is asked, with an optional subtype that defaults to
    /// Subtype.None.
    /// </summary>
    public class MemoryModifierState : StateEffect
    {
        int mModifier;
        Subtype mSubtype;
        public MemoryModifierState(int modifier)
            : this(modifier, Subtype.None)
        {
        }

        public MemoryModifierState(int modifier, Subtype subtype)
            : base()
        {
            mModifier = modifier;
            mSubtype = subtype;
        }

        public override int GetMemoryModifier()
        {
            return mModifier;
        }

        public override Subtype GetMemoryModifierSubtype()
        {
            return mSubtype;
        }
    }

    /// <summary>
    /// Constant base link change with no side or card check.
    /// </summary>
    public class BaseLinkModifierStateEffect : StateEffect
    {
        int mModifier;
        public BaseLinkModifierStateEffect(int modifier)
            : base()
        {
            mModifier = modifier;
        }

        public override int GetBaseLinkModifier()
        {
            return mModifier;
        }
    }

    /// <summary>
    /// Click change for one side only; e.g. modifier 1 for one side answers 1 for that side and 0
    /// for the other.
    /// </summary>
    public class ClickModifierStateEffect : StateEffect
    {
        int mModifier;
        PlayerSide mSide;
        public ClickModifierStateEffect(int modifier, PlayerSide side)
            : base()
        {
            mModifier = modifier;
            mSide = side;
        }

        public override int GetClickModifier(PlayerSide side)
        {
            if (side != mSide)
            {
                return 0;
            }

            return mModifier;
        }
    }

    /// <summary>
    /// Hand size change from either a fixed amount for one side or a delegate; the delegate wins
    /// when present.
    /// </summary>
    public class MaxHandSizeModifierStateEffect : StateEffect
    {
        /// <summary>
        /// Null when the fixed constructor is used; with the delegate constructor, mModifier and
        /// mSide keep their defaults and are never read.
        /// </summary>
        Func<PredicateData, int> mModifierFunc;
        int mModifier;
        PlayerSide mSide;
        public MaxHandSizeModifierStateEffect(int modifier, PlayerSide side)
            : base()
        {
            mModifier = modifier;
            mSide = side;
        }

        public MaxHandSizeModifierStateEffect(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override int GetMaxHandSizeModifier(PlayerSide side)
        {
            // The delegate receives the queried side and decides per side itself, so the mSide
            // check below is skipped.
            if (mModifierFunc != null)
            {
                return mModifierFunc(new PredicateData() 
                { 
                    SideToModify = side, 
                    CardSource = this.Owner,
                    SourceAbility = this.AbilityActivationSource,
                    GameState = this.GameState
                });
            }

            // Fixed form: e.g. modifier -1 for side A gives -1 when A is asked and 0 for any other
            // side.
            if (side != mSide)
            {
                return 0;
            }

            return mModifier;
        }

        /// <summary>
        /// Arguments for the delegate, built afresh on each query from the effect's current fields.
        /// </summary>
        public class PredicateData
        {
            public PlayerSide SideToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }

    /// <summary>
    /// Winning total change computed by the delegate on every query for whichever side is asked;
    /// the delegate is called without a null check, so it must be set.
    /// </summary>
    public class ModifyWinningAgendaPointAmountState : StateEffect
    {
        Func<PredicateData, int> mModifierFunc;
        public ModifyWinningAgendaPointAmountState(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override int GetWinningTotalModifier(PlayerSide playerSide)
        {
            PredicateData pData = new PredicateData()
            {
                SideToModify = playerSide,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public PlayerSide SideToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }
    /// <summary>
    /// Raises Owner's strength by one per advancement token, read at query time; e.g. 3 tokens give
    /// +3, and removing one drops the answer to +2.
    /// </summary>
    public class StrengthPerAdvancementState : StateEffect
    {
        public override int GetStrengthModifier(CardInstance context)
        {
            if (this.Owner != context)
            {
                return 0;
            }

            return this.Owner.AdvancementTokens;
        }
    }

    /// <summary>
    /// Calls the generator on every query and returns its list unchanged, null included; the
    /// generator only receives the game state and Owner.
    /// </summary>
    public class AccessRestrictionState : StateEffect
    {
        Func<GeneratorParams, List<AccessRestriction>> mGeneratorFunc;
        public AccessRestrictionState(Func<GeneratorParams, List<AccessRestriction>> generatorFunc)
        {
            mGeneratorFunc = generatorFunc;
        }


        public class GeneratorParams
        {
            public CGameState GameState;
            public CardInstance CardSource;
        }

        public override List<AccessRestriction> GetAccessRestrictons()
        {
            return mGeneratorFunc(new GeneratorParams() { GameState = this.GameState, CardSource = this.Owner });
        }
    }

    /// <summary>
    /// Caps total accesses at the constructor's limit; the field is nullable to match
    /// GetTotalAccessMaximum, but the constructor always sets a number.
    /// </summary>
    public class CannotAccessMoreThanState : StateEffect
    {
        int? mLimit;

        public CannotAccessMoreThanState(int limit)
        {
            mLimit = limit;
        }

        public override int? GetTotalAccessMaximum()
        {
            return mLimit;
        }
    }

    /// <summary>
    /// Forbids runs on every server; the target is ignored.
    /// </summary>
    public class CannotRunState : StateEffect
    {
        public override bool CanRun(Server targetServer)
        {
            return false;
        }
    }

    /// <summary>
    /// Forbids jacking out either outright or whenever a prohibit function says so.
    /// </summary>
    public class CannotJackOutState : StateEffect
    {
        Func<PredicateData, bool> mProhibitFunction;
        public CannotJackOutState(Func<PredicateData, bool> prohibitFunction = null)
        {
            mProhibitFunction = prohibitFunction;
        }

        public override bool CanJackOut()
        {
            // With no function the effect forbids jacking out in every case.
            if (mProhibitFunction == null) { return false; }

            PredicateData data = new PredicateData()
            {
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            };

            // The function answers whether jacking out is prohibited, so its result is inverted:
            // true from it makes CanJackOut return false.
            return !mProhibitFunction(data);
        }

        public class PredicateData
        {
            public CardInstance CardSource;
            public CGameState GameState;
            public AbilityActivation SourceAbility;
            public TimingEngine TimingEngine;
        }
    }

    public class CanInstallAgendasFaceupState : StateEffect
    {
        public override bool CanInstallAgendasFaceup()
        {
            return true;
        }
    }

    /// <summary>
    /// Applies only to the card given to the constructor, compared with the install target; Owner
    /// plays no part in this check.
    /// </summary>
    public class MustInstallFaceupState : StateEffect
    {
        private readonly CardInstance mCard;

        public MustInstallFaceupState(CardInstance card)
            : base()
        {
            mCard = card;
        }

        public override bool MustInstallFaceup(CardInstance installTarget)
        {
            return installTarget == mCard;
        }
    }

    /// <summary>
    /// Forbids clicking to advance for any card, since this query takes no card.
    /// </summary>
    public class CannotAdvanceCardsState : StateEffect
    {
        public override bool CanClickToAdvance()
        {
            return false;
        }
    }

    /// <summary>
    /// Prohibits scoring either for every agenda or only for the agendas where the predicate
    /// returns true.
    /// </summary>
    public class CannotScoreAgendasState : StateEffect
    {
        public Func<PredicateData, bool> mProhibitPredicate = null;

        public CannotScoreAgendasState()
        {
        }

        public CannotScoreAgendasState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool ProhibitScore(CardInstance cardToScore)
        {
            // A null predicate means every score is prohibited; otherwise the predicate sees the
            // agenda, Owner, the activation and the game state.
            if (mProhibitPredicate == null) {  return true; }
            return mProhibitPredicate(new PredicateData() { CardToScore = cardToScore, CardSource = this.Owner, AbilityActivationSource = this.AbilityActivationSource, GameState = this.GameState });
        }

        public class PredicateData
        {
            public CardInstance CardToScore;
            public CardInstance CardSource;
            public AbilityActivation AbilityActivationSource;
            public CGameState GameState;
        }
    }

    /// <summary>
    /// The predicate answers whether stealing is prohibited and CanSteal returns its negation; it
    /// receives only the card and the activation, not Owner or GameState, and is called without a
    /// null check.
    /// </summary>
    public class CannotStealState : StateEffect
    {
        public Func<PredicateData, bool> mProhibitPredicate;
        public CannotStealState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool CanSteal(CardInstance cardToSteal)
        {
            return !mProhibitPredicate(
                new PredicateData() { CardToSteal = cardToSteal, AbilityActivationSource = this.AbilityActivationSource }
            );
        }

        public class PredicateData
        {
            public CardInstance CardToSteal;
            public AbilityActivation AbilityActivationSource;
        }
    }

    public class CannotTrashState : StateEffect
    {
        public Func<PredicateData, bool> mProhibitPredicate;
        public CannotTrashState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        /// <summary>
        /// Unlike CannotStealState, the predicate's answer is returned as is, because this query
        /// itself asks about prohibition.
        /// </summary>
        public override bool ProhibitTrash(CardInstance cardToTrash)
        {
            return mProhibitPredicate(new PredicateData()
            {
                CardToTrash = cardToTrash,
                AbilityActivationSource = this.AbilityActivationSource,
                CardSource = this.Owner
            });
        }

        public class PredicateData
        {
            public CardInstance CardToTrash;
            public AbilityActivation AbilityActivationSource;
            public CardInstance CardSource;
        }
    }

    // Used for specific prohibit an ability effects
    public class CannotUseAbilityState : StateEffect
    {
        /// <summary>
        /// The predicate receives the side, card and ability being activated but none of this
        /// effect's own fields, so it must capture any context it needs itself; true prohibits the
        /// activation.
        /// </summary>
        public Func<PredicateData, bool> mProhibitPredicate;
        public CannotUseAbilityState(Func<PredicateData, bool> prohibitPredicate)
        {
            mProhibitPredicate = prohibitPredicate;
        }

        public override bool IsAbilityActivationProhibited(PlayerSide playerSide, CardInstance desiredCard, Ability desiredAbility)
        {
            return mProhibitPredicate(new PredicateData()
            {
                PlayerSide = playerSide,
                DesiredCard = desiredCard,
                DesiredAbility = desiredAbility
            });
        }

        public class PredicateData
        {
            public PlayerSide PlayerSide;
            public CardInstance DesiredCard;
            public Ability DesiredAbility;
        }
    }

    public class IgnoreAllAdditionalCostsState : StateEffect
    {

        /// <summary>
        /// Receives the queried card directly, with no PredicateData; its answer is returned
        /// unchanged as IgnoreAllAdditionalCosts for that card.
        /// </summary>
        public Func<CardInstance, bool> mIgnorePredicate;
        public IgnoreAllAdditionalCostsState(Func<CardInstance, bool> ignorePredicate)
        {
            mIgnorePredicate = ignorePredicate;
        }

        public override bool IgnoreAllAdditionalCosts(CardInstance card)
        {
            return mIgnorePredicate(card);
        }
    }

    // Used only by the Cloud ICE-breaker
    public class CloudICEBreakerState : StateEffect
    {
        /// <summary>
        /// Sets Owner at construction; Convert still replaces it with the context's card when
        /// cloning.
        /// </summary>
        public CloudICEBreakerState(CardInstance owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Cancels the owner's printed memory cost once total base link is at least 2; e.g.
        /// MemoryCost 1 with link 2 gives -1, net 0, while link 1 gives 0. Any other card gets 0.
        /// </summary>
        public override int GetMemoryCostModifier(CardInstance context)
        {
            // The owner test comes first, so GameState is only read when the owner itself is
            // queried.
            if (this.Owner != context || this.GameState.GetTotalBaseLink() < 2)
            {
                return 0;
            }

            return -this.Owner.Info.MemoryCost;
        }
    }

    /// <summary>
    /// Adds points to Owner only while it sits in the Runner's score pile; e.g. with points -1 it
    /// answers -1 there and 0 in any other zone.
    /// </summary>
    public class WorthPointsInRunnerScoreAreaState : StateEffect
    {
        int mPoints;
        public WorthPointsInRunnerScoreAreaState(int points)
        {
            mPoints = points;
        }

        public override int GetAgendaPointModifier(CardInstance context)
        {
            if (context != this.Owner || context.Zone != CardInstanceZoneType.RunnerScorePile)
            {
                return 0;
            }

            return mPoints;
        }
    }

    /// <summary>
    /// Same as the Runner version, but only while Owner is in the Corp's score pile.
    /// </summary>
    public class WorthPointsInCorpScoreAreaState : StateEffect
    {
        int mPoints;
        public WorthPointsInCorpScoreAreaState(int points)
        {
            mPoints = points;
        }

        public override int GetAgendaPointModifier(CardInstance context)
        {
            if (context != this.Owner || context.Zone != CardInstanceZoneType.CorpScorePile)
            {
                return 0;
            }

            return mPoints;
        }
    }

    /// <summary>
    /// Forbids forfeiting Owner only; every other card gets false.
    /// </summary>
    public class CannotForfeitState : StateEffect
    {
        public CannotForfeitState(CardInstance owner)
        {
            this.Owner = owner;
        }

        public override bool CannotForfeit(CardInstance context)
        {
            return context == Owner;
        }
    }

    /// <summary>
    /// Asks the delegate for extra subtypes for any queried card, not only Owner; the delegate does
    /// the filtering, and its list or null is returned unchanged.
    /// </summary>
    public class ModifyCardSubtypeState : StateEffect
    {
        Func<PredicateData, List<Subtype>> mModifierFunc;
        public ModifyCardSubtypeState(Func<PredicateData, List<Subtype>> modifierFunc, CardInstance owner)
        {
            this.Owner = owner;
            mModifierFunc = modifierFunc;
        }

        public override List<Subtype> GetAdditionalSubtypesModifier(CardInstance context)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = context,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }

    // Used for static abilities or rules that allow means of granting an ability.
    internal class GrantAbilityRulesState : StateEffect
    {
        /// <summary>
        /// The granted ability, shared by reference with clones, since PostConvert remaps only
        /// Target.
        /// </summary>
        public Ability Ability;
        /// <summary>
        /// Card named for the grant and passed to Condition as Target; PostConvert maps it into the
        /// new context.
        /// </summary>
        public CardInstance Target;

        // Represents the predicate function that returns true when the ability should be granted.
        // If this function be null, it is assumed that the ability is granted and returned.
        public Func<PredicateData, bool> Condition;

        /// <summary>
        /// Only Target needs remapping here; Convert already handles Owner and the activation,
        /// while Ability and Condition stay shared.
        /// </summary>
        protected override void PostConvert(StateEffect converted, ConversionContext context)
        {
            ((GrantAbilityRulesState)converted).Target = context.GetCardInstance(this.Target);
        }

        public GrantAbilityRulesState(Ability ability, CardInstance target, Func<PredicateData, bool> condition)
        {
            this.Ability = ability;
            this.Target = target;
            this.Condition = condition;
        }

        /// <summary>
        /// The ability's type routes it to one query: a paid ability appears only here, a triggered
        /// one only through GetGrantedTriggeredAbilities, and any other type through neither.
        /// </summary>
        public override List<Ability> GetGrantedPaidAbilities(CardInstance candidate)
        {
            if (Ability.AbilityType == AbilityType.Paid)
            {
                return GetGrantedAbilities(candidate);
            }

            return null;
        }

        public override List<Ability> GetGrantedTriggeredAbilities(CardInstance candidate)
        {
            if (Ability.AbilityType == AbilityType.Triggered)
            {
                return GetGrantedAbilities(candidate);
            }

            return null;
        }

        /// <summary>
        /// Shared by both grant queries; returns a new one-element list when granted, otherwise
        /// null. Candidate can be any card, so Condition is what limits which card receives the
        /// ability.
        /// </summary>
        List<Ability> GetGrantedAbilities(CardInstance candidate)
        {
            PredicateData data = new PredicateData()
            {
                Candidate = candidate,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
                Target = this.Target
            };

            // A null Condition grants unconditionally, and the short-circuit keeps it from being
            // called in that case.
            if (this.Condition == null || this.Condition(data))
            {
                return new List<Ability>() { this.Ability };
            }

            return null;
        }

        public class PredicateData
        {
            public CardInstance Candidate;
            public CardInstance CardSource;
            public CardInstance Target;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }

    /// <summary>
    /// Strips abilities from any card for which the condition returns true; the condition gets the
    /// candidate, game state, timing engine and Owner.
    /// </summary>
    public class LoseAllAbilitiesState : StateEffect
    {
        public Func<PredicateData, bool> mCondition;
        public LoseAllAbilitiesState(Func<PredicateData, bool> condition)
        {
            mCondition = condition;
        }

        public override Boolean LosesAllAbilities(CardInstance candidate)
        {
            PredicateData data = new PredicateData()
            {
                Candidate = candidate,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine,
                CardSource = this.Owner
            };

            return mCondition(data);
        }

        public class PredicateData
        {
            public CardInstance Candidate;
            public CGameState GameState;
            public TimingEngine TimingEngine;
            public CardInstance CardSource;
        }
    }

    /// <summary>
    /// Adds no override and passes the condition to the base, so within this code it answers
    /// exactly like LoseAllAbilitiesState and differs only in its type.
    /// </summary>
    public class LoseAllAbilitiesExceptPrintedSubroutinesState : LoseAllAbilitiesState
    {
        public LoseAllAbilitiesExceptPrintedSubroutinesState(Func<PredicateData, bool> condition) : base(condition)
        {
        }
    }

    /// <summary>
    /// Card cost change from the delegate, called for every queried card with no Owner check; the
    /// delegate must return 0 itself for cards it leaves alone.
    /// </summary>
    public class ModifyCardCostState : StateEffect
    {
        Func<PredicateData, int> mModifierFunc;
        public ModifyCardCostState(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override int GetCostModifier(CardInstance context)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = context,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
            public TimingEngine TimingEngine;
        }
    }

    /// <summary>
    /// Click cost counterpart of ModifyCardCostState, with the same arguments and the same lack of
    /// an Owner check.
    /// </summary>
    public class ModifyCardClickCostState : StateEffect
    {
        Func<PredicateData, int> mModifierFunc;
        public ModifyCardClickCostState(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override int GetClickCostModifier(CardInstance context)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = context,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
            public TimingEngine TimingEngine;
        }
    }

    /// <summary>
    /// Adds at most one extra cost per query, chosen by the delegate from the card, the server and
    /// the effect's fields.
    /// </summary>
    public class AddAdditionalCostState : StateEffect
    {
        Func<PredicateData, AdditionalCost> mModifierFunc;
        public AddAdditionalCostState(Func<PredicateData, AdditionalCost> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override List<AdditionalCost> GetAdditionalCostModifier(CardInstance context, Server server)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = context,
                Server = server,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
                TimingEngine = this.TimingEngine
            };

            var result = mModifierFunc(pData);

            // Normalizes the single result into a list: null becomes a new empty list, so this
            // override never returns null.
            if (result == null)
            {
                return new List<AdditionalCost>();
            }

            return new List<AdditionalCost>() { result };

        }

        public class PredicateData
        {
            public CardInstance CardToModify;
            public Server Server;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
            public TimingEngine TimingEngine;
        }
    }

    /// <summary>
    /// Explicitly allows advancing whichever cards the delegate returns true for; the default in
    /// the base is false.
    /// </summary>
    public class CanBeAdvancedState : StateEffect
    {
        Func<PredicateData, bool> mModifierFunc;
        public CanBeAdvancedState(Func<PredicateData, bool> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override bool IsAdvancingExplicitlyAllowed(CardInstance cardToAdvance)
        {
            PredicateData pData = new PredicateData()
            {
                CardToAdvance = cardToAdvance,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToAdvance;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }

    /// <summary>
    /// Overrides the ability overload of GetCostModifier, so card costs are untouched; the delegate
    /// gets both the ability and the card that has it.
    /// </summary>
    public class ModifyAbilityCostState : StateEffect
    {
        Func<PredicateData, int> mModifierFunc;
        public ModifyAbilityCostState(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override int GetCostModifier(Ability abilityToModify, CardInstance cardWithAbilityToModify)
        {
            PredicateData pData = new PredicateData()
            {
                AbilityToModify = abilityToModify,
                CardSource = this.Owner,
                CardWithAbilityToModify = cardWithAbilityToModify,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public Ability AbilityToModify;
            public CardInstance CardSource;
            public CardInstance CardWithAbilityToModify;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }

    /// <summary>
    /// Changes the number of accesses on a breach by the delegate's answer for the breached server.
    /// </summary>
    public class ModifyAccessAmountState : StateEffect
    {
        Func<PredicateData, int> mModifierFunc;
        public ModifyAccessAmountState(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public static ModifyAccessAmountState AgainstHQ(int amount)
        {
            // e.g. AgainstHQ(2): breaching HQ gives 2, breaching R&D or any other server gives 0;
            // a null server fails the type test and gives 0.
            return new ModifyAccessAmountState((PredicateData pData) => { return pData.BreachedServer is HQ ? amount : 0; });
        }

        public static ModifyAccessAmountState AgainstRnD(int amount)
        {
            return new ModifyAccessAmountState((PredicateData pData) => { return pData.BreachedServer is RnD ? amount : 0; });
        }

        public static ModifyAccessAmountState AgainstHQOrRnD(int amount)
        {
            // HQ and R&D both get the same amount; every other server gets 0.
            return new ModifyAccessAmountState((PredicateData pData) => { return (pData.BreachedServer is HQ || pData.BreachedServer is RnD) ? amount : 0; });
        }

        public override int GetAccessModifier(Server breachedServer)
        {
            PredicateData pData = new PredicateData()
            {
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
                BreachedServer = breachedServer,
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
            public Server BreachedServer;
        }
    }

    /// <summary>
    /// Strength change from the delegate for any queried card; unlike StrengthModifierState there
    /// is no Owner check here.
    /// </summary>
    public class ModifyCardStrengthState : StateEffect
    {
        Func<PredicateData, int> mModifierFunc;
        public ModifyCardStrengthState(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override int GetStrengthModifier(CardInstance context)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = context,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }

    /// <summary>
    /// Trash cost change from the delegate for any queried card; the delegate decides which cards
    /// it affects.
    /// </summary>
    public class ModifyTrashCostState : StateEffect
    {
        Func<PredicateData, int> mModifierFunc;
        public ModifyTrashCostState(Func<PredicateData, int> modifierFunc)
        {
            mModifierFunc = modifierFunc;
        }

        public override int GetTrashCostModifier(CardInstance context)
        {
            PredicateData pData = new PredicateData()
            {
                CardToModify = context,
                CardSource = this.Owner,
                SourceAbility = this.AbilityActivationSource,
                GameState = this.GameState,
            };

            return mModifierFunc(pData);
        }

        public class PredicateData
        {
            public CardInstance CardToModify;
            public CardInstance CardSource;
            public AbilityActivation SourceAbility;
            public CGameState GameState;
        }
    }

    #endregion
}
