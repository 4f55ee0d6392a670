/*
 * Defines the base class for queued rule actions and a set of concrete effects that change the
 * game when activated. An effect is constructed with its targets, then Initialize or
 * InitializePrediction attaches the session and source and assigns an id and instigator. Subclass
 * OnActivate methods call into the session's RulesInterface or TimingEngine. mGameSession is set
 * only by those two initializers or by Convert, so activating an effect before one of them would
 * dereference a null session. Convert clones an effect into another ConversionContext, and
 * PostConvert lets subclasses remap their own card references.
 */
using Netrunner.Cards;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
    public class RulesEffect
    {
        /// <summary>
        /// Stays -1 until initialization draws an id from GameState.GetNextId.
        /// </summary>
        public int EffectID { get; private set; } = -1;

        protected GameSession mGameSession;

        //
        // These should functionally be read only
        //
        public CardInstance Source { get; private set; }
        public AbilityActivation AbilitySource { get; private set; }
        public PlayerSide Instigator { get; private set; }
        /// <summary>
        /// Must be set before Initialize, as the TrashEffect constructor does, because the
        /// instigator is computed only during initialization.
        /// </summary>
        public PlayerSide InstigatorOverride { get; protected set; }
        public string Text { get; protected set; }

        /// <summary>
        /// The null-conditional chain makes a missing activation or a missing ability compare as
        /// not equal, so either case returns false.
        /// </summary>
        public bool IsFromBasicAbility()
        {
            return AbilitySource?.Ability?.AbilityType == AbilityType.Basic;
        }

        public RulesEffect Convert(ConversionContext context)
        {
            // MemberwiseClone is a shallow copy, so every reference field still points into the
            // old session until it is remapped below.
            var newEffect = (RulesEffect)MemberwiseClone();

            // The original-to-clone pair is registered with the context before any references are
            // remapped.
            context.AddRulesEffect(this, newEffect);
            newEffect.mGameSession = context.GameSession;

            newEffect.EffectID = EffectID;

            //*** see notes on CardInstance.cs ***
            newEffect.Source = context.GetCardInstance(Source);
            newEffect.AbilitySource = context.GetAbilityActivation(AbilitySource);
            newEffect.Instigator = Instigator;
            newEffect.InstigatorOverride = InstigatorOverride;

            // Runs after the base fields are remapped, so subclasses only handle the references
            // they own.
            PostConvert(newEffect, context);

            return newEffect;
        }

        /// <summary>
        /// Subclasses that hold CardInstance fields override this to look up the matching instances
        /// in the context. Fields they leave alone stay shallow-copied.
        /// </summary>
        protected virtual void PostConvert(RulesEffect converted, ConversionContext context)
        {
        }

        /// <summary>
        /// Full initialization runs the OnInitialize hook, while InitializePrediction alone skips
        /// it.
        /// </summary>
        public void Initialize(GameSession session, CardInstance cardSource, AbilityActivation abilitySource)
        {
            InitializePrediction(session, cardSource, abilitySource);
            OnInitialize();
        }

        public void InitializePrediction(GameSession session, CardInstance cardSource, AbilityActivation abilitySource)
        {
            mGameSession = session;
            Source = cardSource;
            AbilitySource = abilitySource;

            // Each call draws a new id, so initializing the same effect twice changes its
            // EffectID.
            EffectID = mGameSession.GameState.GetNextId();
            Instigator = CalculateInstigator();
        }

        /// <summary>
        /// Priority order is the explicit override, then the activation's controller, then the
        /// source card's side, otherwise None. For example, a Corporation card activated by the
        /// Runner yields Runner.
        /// </summary>
        private PlayerSide CalculateInstigator() //used for logs
        {
            if (InstigatorOverride != PlayerSide.None)
            {
                return InstigatorOverride;
            }

            if (AbilitySource != null)
            {
                return AbilitySource.Controller;
            }

            if (Source != null)
            {
                return Source.Info.Side;
            }

            return PlayerSide.None;
        }

        public virtual void OnActivate() { }
        protected virtual void OnInitialize() { }

        /// <summary>
        /// Defaults to true. TrashEffect overrides it to report whether any target can actually be
        /// trashed.
        /// </summary>
        public virtual bool WillChangeGameState() { return true; }

        public override string ToString()
        {
            // Prints, for example, "TrashEffect(ID:42)", or "ID:-1" if the effect was never
            // initialized.
            return string.Format("{0}(ID:{1})", this.GetType().Name, EffectID);
        }
    }

    public class BreakSubroutineEffect : RulesEffect
    {
        public readonly int SubroutineIndex;

        public BreakSubroutineEffect(int index)
        {
            SubroutineIndex = index;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.BreakSubroutine(SubroutineIndex, this);
        }
    }

    public class JackoutEffect : RulesEffect
    {
        public JackoutEffect()
        {
            Text = "Runner is Jacking Out.";
        }

        public override void OnActivate()
        {
            // Does nothing when no run is in progress, so a jack out after the run has already
            // ended is harmless.
            if (mGameSession.GameState.RunState == RunState.None)
            {
                return;
            }

            mGameSession.TimingEngine.EndRun();
        }
    }

    public class ReplaceBreachEffect : RulesEffect
    {
        public override void OnActivate()
        {
            mGameSession.TimingEngine.ReplaceBreach();
        }
    }

    public class RezEffect : RulesEffect
    {
        private CardInstance mCard;

        /// <summary>
        /// The 'as' cast relies on converted being a clone of this same type, which Convert's
        /// MemberwiseClone guarantees.
        /// </summary>
        protected override void PostConvert(RulesEffect converted, ConversionContext context)
        {
            (converted as RezEffect).mCard = context.GetCardInstance(mCard);
        }

        public RezEffect(CardInstance card)
        {
            mCard = card;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.RezCard(mCard);
        }
    }

    public class DerezEffect : RulesEffect
    {
        private CardInstance mCard;

        protected override void PostConvert(RulesEffect converted, ConversionContext context)
        {
            (converted as DerezEffect).mCard = context.GetCardInstance(mCard);
        }

        public DerezEffect(CardInstance card)
        {
            mCard = card;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.DerezCard(mCard, this);
        }
    }

    public class TrashEffect : RulesEffect
    {
        public bool IsPreventable { get; private set; }
        public List<CardInstance> mTargets;
        public TrashReason mReason;

        protected override void PostConvert(RulesEffect converted, ConversionContext context)
        {
            (converted as TrashEffect).mTargets = context.GetCardInstanceList(mTargets);
        }

        /// <summary>
        /// The overloads all funnel into the four-argument constructor. They default to
        /// preventable, no TrashReason and no instigator override unless given.
        /// </summary>
        public TrashEffect(CardInstance target) : this(new List<CardInstance> { target }, true) { }
        public TrashEffect(CardInstance target, PlayerSide playerSourceOverride) : this(new List<CardInstance> { target }, true, TrashReason.None, playerSourceOverride) { }
        public TrashEffect(CardInstance target, bool isPreventable) : this(new List<CardInstance> { target }, isPreventable) { }
        public TrashEffect(CardInstance target, bool isPreventable, TrashReason reason) : this(new List<CardInstance> { target }, isPreventable, reason, PlayerSide.None) { }
        public TrashEffect(List<CardInstance> targets) : this(targets, true, TrashReason.None, PlayerSide.None) { }
        public TrashEffect(List<CardInstance> targets, PlayerSide playerSourceOverride) : this(targets, true, TrashReason.None, playerSourceOverride) { }
        public TrashEffect(List<CardInstance> targets, bool isPreventable) : this(targets, isPreventable, TrashReason.None, PlayerSide.None) { }

        public TrashEffect(List<CardInstance> targets, bool isPreventable, TrashReason reason, PlayerSide instigatorOverride)
        {
            // Copies the targets so later changes to the caller's list do not alter this effect.
            mTargets = targets.ToList();
            mReason = reason;
            IsPreventable = isPreventable;
            InstigatorOverride = instigatorOverride;
        }

        public override void OnActivate()
        {
            // A card is dropped if any current state effect prohibits trashing it, and the rest
            // are passed on even if that leaves an empty list. For example, with three targets and
            // one prohibited, two are trashed.
            var filteredList = new List<CardInstance>();
            foreach (var card in mTargets)
            {
                bool prohibited = false;
                foreach (var effect in mGameSession.GameState.GetStateEffects())
                {
                    if (effect.ProhibitTrash(card))
                    {
                        prohibited = true;
                        break;
                    }
                }
                if (!prohibited)
                {
                    filteredList.Add(card);
                }
            }
            mGameSession.RulesInterface.TrashCardsDirect(filteredList, this, mReason);
        }

        /// <summary>
        /// Returns true as soon as one target is not prohibited. An empty target list returns
        /// false.
        /// </summary>
        public override bool WillChangeGameState()
        {
            foreach (var card in mTargets)
            {
                bool isValid = true;
                foreach (var effect in mGameSession.GameState.GetStateEffects())
                {
                    if (effect.ProhibitTrash(card))
                    {
                        isValid = false;
                        break;
                    }
                }
                if (isValid)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class ShuffleCardsIntoZoneEffect : RulesEffect
    {
        List<CardInstance> mCardsToMove;
        CardInstanceZoneType mTargetZone;

        public ShuffleCardsIntoZoneEffect(List<CardInstance> cards, CardInstanceZoneType target)
        {
            // Copies the list so later changes to the caller's list do not alter the cards to
            // move.
            mCardsToMove = cards.ToList();
            mTargetZone = target;
        }

        public ShuffleCardsIntoZoneEffect(CardInstance card, CardInstanceZoneType target)
        {
            mCardsToMove = new List<CardInstance> { card };
            mTargetZone = target;
        }

        public override void OnActivate()
        {
            // Each card goes to the back of the target zone first, and the single shuffle
            // afterwards then mixes the moved cards in. The shuffle runs even when no cards were
            // moved.
            foreach(CardInstance card in mCardsToMove)
            {
                mGameSession.RulesInterface.MoveCardInstanceToZoneBack(card.InstanceID, mTargetZone);
            }
            mGameSession.RulesInterface.Shuffle(mTargetZone);
        }
    }
}
