/*
 * Run-related effects that each hand one step of a run to the timing engine: bypassing the current
 * ice, forcing an encounter, moving the runner to a server's outermost position, starting a single
 * card access, breaching a server, and moving counters. BeginAccessEffect and BreachServerEffect
 * override PostConvert so that a copy made through a ConversionContext points at the context's
 * matching access state machine, server and run instead of the originals.
 */
namespace Netrunner.Engine
{
    public class BypassEffect : RulesEffect
    {
        public override void OnActivate()
        {
            CardInstance ice = mGameSession.TimingEngine.GetEncounteredIce();
            // Bypass does nothing unless ice is being encountered and allows being bypassed;
            // WillChangeGameState applies the same test.
            if (ice != null && ice.CanBypass())
            {
                mGameSession.PlayerLog.IceBypassed(ice, this);
                // The encounter is aborted and the run moved on to its movement phase before the
                // bypass trigger fires, so trigger handlers run after the encounter has ended.
                mGameSession.TimingEngine.AbortEncounter();
                mGameSession.TimingEngine.AdvanceRunToMovementPhase();
                mGameSession.TimingEngine.FireTrigger(EventTrigger.OnIceBypassed, ice);
            }
        }
        public override bool WillChangeGameState()
        {
            CardInstance ice = mGameSession.TimingEngine.GetEncounteredIce();
            return (ice != null && ice.CanBypass());
        }
    }

    public class ForceEncounterEffect : RulesEffect
    {
        private CardInstance mIce;

        public ForceEncounterEffect(CardInstance ice)
        {
            mIce = ice;
        }

        public override void OnActivate()
        {
            mGameSession.TimingEngine.BeginEncounter(mIce);
        }
    }

    public class MoveToOutermostPositionOfServerEffect : RulesEffect
    {
        private Server mServer;

        public MoveToOutermostPositionOfServerEffect(Server server)
        {
            mServer = server;
        }

        public override void OnActivate()
        {
            mGameSession.TimingEngine.MoveRunnerToOutermostPosition(mServer);
        }
    }

    public class BeginAccessEffect : RulesEffect
    {
        public IndividualCardAccess CardAccess { get; private set; }
        protected override void PostConvert(RulesEffect converted, ConversionContext context)
        {
            var convertedBACE = (BeginAccessEffect)converted;
            // The copy gets the access object matched in the context rather than the original's.
            convertedBACE.CardAccess = context.GetRulesStateMachine<IndividualCardAccess>(CardAccess);
        }

        public BeginAccessEffect(CardInstance cardToAccess)
        {
            CardAccess = new IndividualCardAccess { Card = cardToAccess, SourceEffect = this };
            // The accessed card is made visible to the Runner as soon as the effect is
            // constructed, not when it activates.
            cardToAccess.RunnerVisibilityOverride = true;
            
        }

        public override void OnActivate() { mGameSession.TimingEngine.BeginCardAccess(CardAccess);  }
    }

    public class BreachServerEffect : RulesEffect
    {
        private Server mServerToBreach;
        /// <summary>
        /// Root is included unless a constructor passes includeRoot as false.
        /// </summary>
        private bool mIncludeRoot = true;
        /// <summary>
        /// Only the three-argument constructor sets a run; the others leave it null.
        /// </summary>
        private Run mRun;
        public Run Run
        {
            get
            {
                return mRun;
            }
        }

        protected override void PostConvert(RulesEffect converted, ConversionContext context)
        {
            var convertedBSE = (BreachServerEffect)converted;
            convertedBSE.mServerToBreach = context.GetServer<Server>(mServerToBreach);
            convertedBSE.mRun = context.GetRulesStateMachine<Run>(mRun);
        }

        public BreachServerEffect(Server server)
        {
            this.mServerToBreach = server;
        }
        public BreachServerEffect(Server server, bool includeRoot)
        {
            mServerToBreach = server;
            mIncludeRoot = includeRoot;
        }
        public BreachServerEffect(Server server, Run run, bool includeRoot)
        {
            mServerToBreach = server;
            mRun = run; 
            mIncludeRoot = includeRoot;
        }
        
        public override void OnActivate()
        {
            mGameSession.TimingEngine.BreachServer(mServerToBreach, mRun, mIncludeRoot);
        }
    }

    public class MoveCounterEffect : RulesEffect
    {
        private int mAmount;
        private CounterType mType;
        private CardInstance mSource;
        private CardInstance mDestinationCard;
        private PlayerSide mDestinationPlayer;

        /// <summary>
        /// Exactly one destination is set: a card with PlayerSide.None, or a player with a null
        /// card.
        /// </summary>
        public MoveCounterEffect(int amount, CounterType type, CardInstance source, CardInstance destinationCard)
        {
            this.mAmount = amount;
            this.mType = type;
            this.mSource = source;
            this.mDestinationCard = destinationCard;
            this.mDestinationPlayer = PlayerSide.None;
        }
        public MoveCounterEffect(int amount, CounterType type, CardInstance source, PlayerSide destinationPlayer)
        {
            this.mAmount = amount;
            this.mType = type;
            this.mSource = source;
            this.mDestinationCard = null;
            this.mDestinationPlayer = destinationPlayer;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.MoveCounter(mType, mAmount, mSource, mDestinationCard, mDestinationPlayer);
            // The token record is logged with the destination card, which is null when counters go
            // to a player.
            mGameSession.GameState.TurnHistory.AddTokenRecord(mType, mDestinationCard, mSource, this);
        }
    }

}
