/*
 * Runs one match between a Corporation and a Runner player and turns each step into messages for
 * the client. A response comes in through SubmitResponse, is checked against the open request and
 * run by the deciding side's PlayerInterface, and then RunUntilInput steps the TimingEngine until
 * it waits, works out the next legal request and queues a snapshot of the state. GetAutoresponse
 * answers trivial requests in a loop until a real choice is needed, and Send then packs the queued
 * snapshots, log events and the open request or the match result into one message for
 * MessageCreated. CreateCopy builds a separate session for lookahead or undo, with recording
 * switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Netrunner.Ai;
using Netrunner.Protocol;
using UnityEngine;

namespace Netrunner.Engine
{
    public class GameSession
    {
        /// <summary>
        /// Raised once per Send. The message holds every snapshot queued since the previous Send,
        /// so one submission that passes through several automatic steps reaches subscribers as a
        /// single message.
        /// </summary>
        public event Action< ServerToClientMessage > MessageCreated;

        /// <summary>
        /// Signature for a scoring function over a session, a decision and whether it succeeded,
        /// returning a double score.
        /// </summary>
        public delegate double AiEvalFuncDelegate( GameSession session, DecisionResponse decision, bool succeeded );

        // == Components ==

        public PlayerInterface CorpInterface;
        public PlayerInterface RunnerInterface;
        public CGameState GameState;
        public CRulesInterface RulesInterface;
        public TimingEngine TimingEngine;

        public int RandomSeed;
        public CardDatabase CardDatabase;

        public bool ConvenientMode = false;


        /// <summary>
        /// Gets each submitted response, automatic ones included, while EmitTestCode is set;
        /// CreateCopy always switches EmitTestCode off for the copy.
        /// </summary>
        public TestWriter TestWriter;
        public bool EmitTestCode = false;
        /// <summary>
        /// Snapshot taken just before the latest response was run, when StorePreviousSessions is
        /// on. Each snapshot holds the previous one, so together they form a chain back through
        /// every response.
        /// </summary>
        GameSession mPreviousSession;

        /// <summary>
        /// When on, every response, automatic ones too, costs a full CreateCopy. Copies always have
        /// this off, so taking a snapshot never triggers a further snapshot.
        /// </summary>
        public bool StorePreviousSessions = false;

        public List< string > RunnerDeckList;
        public List< string > CorpDeckList;

        /// <summary>
        /// Works out the next request once the TimingEngine reports a wait state.
        /// </summary>
        LegalActions mLegalActions;

        /// <summary>
        /// Null has two meanings: no request has been computed yet, or the match is over. Send
        /// asserts the second whenever it finds null. ConvertGameStateToModel also reads it to
        /// price the cards the current actions would play.
        /// </summary>
        DecisionRequest mCurrentRequest;

        /// <summary>
        /// Last full model, not the trimmed one that was queued. The next snapshot is diffed
        /// against it.
        /// </summary>
        GameStateModel mPreviousModel;

        /////////////// Autoprompt Stuff ////////////////////
        public CardInstance AutoPumpCard;
        /// <summary>
        /// When set, GetAutoresponse keeps choosing this card's single icebreaking ability for as
        /// long as the engine offers it together with an AutoBreak action for the card. Any failure
        /// clears the field.
        /// </summary>
        public CardInstance AutoBreakCard;
        public Server OverridenNextRandomMark = null;

        /// <summary>
        /// Built only on demand by InitialiseAiKnowledgeStreams. The private constructor used by
        /// CreateCopy never sets these, so a copy's streams stay null until that method is called
        /// on it.
        /// </summary>
        private IAIKnowledgeEventStream mCorpAiKnowledgeEventStream;
        private IAIKnowledgeEventStream mRunnerAiKnowledgeEventStream;
        // Initialised at TimingEngine.StartMatch
        public IAIKnowledgeEventStream CorpAiKnowledgeEventStream { get { return mCorpAiKnowledgeEventStream; } }
        public IAIKnowledgeEventStream RunnerAiKnowledgeEventStream { get { return mRunnerAiKnowledgeEventStream; } }
        /// <summary>
        /// Can be called more than once: each stream is built only if it is still null. Both are
        /// bound to whatever GameState holds at the time of the call.
        /// </summary>
        public void InitialiseAiKnowledgeStreams()
        {
            if ( mCorpAiKnowledgeEventStream == null)
                mCorpAiKnowledgeEventStream = new AiKnowledgeStream( GameState, PlayerSide.Corporation );
            if ( mRunnerAiKnowledgeEventStream == null)
                mRunnerAiKnowledgeEventStream = new AiKnowledgeStream( GameState, PlayerSide.Runner );
        }

        /////////////// You can tweak behaviour by changing these ////////////////////

        public bool AutopassPrevention = true;
        /// <summary>
        /// Lets GetAutoresponse choose the next access when the request offers exactly one kind of
        /// choice.
        /// </summary>
        public bool AutochooseAccessWhenOneChoice = true;
        /// <summary>
        /// When false, EnqueueGameStateChange does nothing, so messages carry no game states.
        /// Copies always have this off.
        /// </summary>
        public bool RecordGameStates = true;
        /// <summary>
        /// Adds each card's visibility overrides for both sides to its client model.
        /// </summary>
        public bool ExposePlayerKnowledgeToClient = true;
        
        public bool LogAiThinking = true;

        /////////////// Some utility stuff ////////////////////
        public readonly AiKnowledgeEventStreams AiKnowledgeEventStreams;

        /// <summary>
        /// Taken from a counter shared by all sessions. The first session gets 0, and every copy
        /// also takes a new number.
        /// </summary>
        private readonly int mGameSessionId;

        private static int mNextGameSessionId = 0;

        /// <summary>
        /// Send drains its queued log events into each outgoing message.
        /// </summary>
        public PlayerLog PlayerLog = new PlayerLog();

        /////////////// Constructors and copy ////////////////////

        public GameSession( List< string > runnerDeck, List< string > corpDeck, CardDatabase cardDatabase )
        {
            CardDatabase = cardDatabase;

            RunnerDeckList = runnerDeck;
            CorpDeckList = corpDeck;

            GameState = new CGameState( this );

            CorpInterface = new PlayerInterface( PlayerSide.Corporation, this );
            RunnerInterface = new PlayerInterface( PlayerSide.Runner, this );

            AiKnowledgeEventStreams = new AiKnowledgeEventStreams(this);

            RulesInterface = new CRulesInterface( this );
            // Needs both RulesInterface and GameState, so it has to be built after them.
            TimingEngine = new TimingEngine( RulesInterface, GameState, this );

            mLegalActions = new LegalActions( this );

            // The seed is stored on both the session and GameState. Seeding GameState.RNG with it
            // again makes the same series of RNG draws repeat.
            RandomSeed = new System.Random().Next();
            GameState.RandomSeed = RandomSeed;
            GameState.RNG = new System.Random( RandomSeed );

            GameState.CreateDecks( RunnerDeckList, CorpDeckList );

            GameState.SpawnBasicAbilities();

            // Starts with no snapshot; the first one appears after a response when
            // StorePreviousSessions is on.
            TestWriter = new TestWriter( this );
            mPreviousSession = null;

            mGameSessionId = mNextGameSessionId;
            mNextGameSessionId++;
        }

        /// <summary>
        /// Only assigns the id. CreateCopy fills in every other component itself.
        /// </summary>
        private GameSession()
        {
            mGameSessionId = mNextGameSessionId;
            mNextGameSessionId++;
        }

        // @Performance Why even have this? Just serialise / deserialise wholesale
        public GameSession CreateCopy()
        {
            s_cloneStopwatch.Start();

            var copy = new GameSession();

            copy.CardDatabase = CardDatabase;

            copy.RunnerDeckList = RunnerDeckList;
            copy.CorpDeckList = CorpDeckList;

            copy.RulesInterface = new CRulesInterface( copy );

            copy.GameState = new CGameState( copy );
            copy.TimingEngine = new TimingEngine( copy.RulesInterface, copy.GameState, copy );

            copy.CorpInterface = new PlayerInterface( PlayerSide.Corporation, copy );
            copy.RunnerInterface = new PlayerInterface( PlayerSide.Runner, copy );

            copy.RulesInterface = new CRulesInterface( copy );
            copy.mLegalActions = new LegalActions( copy );
            copy.RandomSeed = RandomSeed;

            copy.AutopassPrevention = AutopassPrevention;
            copy.AutochooseAccessWhenOneChoice = AutochooseAccessWhenOneChoice;
            copy.ConvenientMode = ConvenientMode;
            // Off so that a copy never writes test code or queues snapshots of states it reaches
            // while being explored.
            copy.EmitTestCode = false;
            copy.RecordGameStates = false;
            copy.LogAiThinking = LogAiThinking;
            // The same request object is shared, so SubmitResponseInternal on the copy checks
            // responses against this session's open decision.
            copy.mCurrentRequest = mCurrentRequest;
            copy.AutoPumpCard = AutoPumpCard;
            copy.AutoBreakCard = AutoBreakCard;
            copy.mPreviousSession = mPreviousSession;
            copy.StorePreviousSessions = false;

            // Every reference in the context points at the copy, so the conversion writes its
            // results there and not back into this session.
            var context = new ConversionContext();
            context.GameSession = copy;
            context.RulesInterface = copy.RulesInterface;
            context.GameState = copy.GameState;
            context.TimingEngine = copy.TimingEngine;

            GameState.Convert( context );
            TimingEngine.Convert( context );

            s_cloneStopwatch.Stop();
            // Converts ticks to milliseconds. For example, with a Frequency of 10,000,000 one tick
            // is 0.0001 ms, so 25,000 ticks add 2.5 ms to the total.
            double msElapsedForThisClone = s_cloneStopwatch.ElapsedTicks * s_msPerTick;
            s_cloneElapsedMs += msElapsedForThisClone;
            s_cloneCount++;
            // Reset so the next clone is timed from zero; Start and Stop alone would keep adding
            // to the old reading.
            s_cloneStopwatch.Reset();

            return copy;
        }

        /// <summary>
        /// Call once, after construction and before any SubmitResponse. Passing false keeps the
        /// Stack and R&amp;D in the order CreateDecks gave them. No automatic answers are tried
        /// here, so the first request always goes to the client, even a trivial one.
        /// </summary>
        public void StartGame( bool shuffleDeck )
        {
            TimingEngine.StartMatch();

            // Do here rather than as part of creating decks for the sake of tests
            if (shuffleDeck)
            {
                RulesInterface.Shuffle( CardInstanceZoneType.Stack );
                RulesInterface.Shuffle( CardInstanceZoneType.RnD );
            }

            RunUntilInput();
            Send();
        }

        /// <summary>
        /// Returns null once the match has ended, and before StartGame has run.
        /// </summary>
        public DecisionRequest GetCurrentRequest()
        {
            return mCurrentRequest;
        }

        /// <summary>
        /// Returns null when StorePreviousSessions is off or no response has been submitted yet.
        /// </summary>
        public GameSession GetPreviousSession()
        {
            if (mPreviousSession == this)
                throw new Exception( "Previous session should never be itself" );

            return mPreviousSession;
        }

        /// <summary>
        /// Clearing the request sends Send down its match-ended branch. Send asserts that the match
        /// has ended, so this depends on TimingEngine.Concede putting it in that state.
        /// </summary>
        public void Concede( PlayerSide side )
        {
            TimingEngine.Concede( side );
            mCurrentRequest = null;

            // Queues the final state so that it goes out together with the match result.
            EnqueueGameStateChange();
            Send();
        }

        /// <summary>
        /// If the match has already ended, this returns without sending anything. Otherwise it runs
        /// the response and then loops: step the engine, stop at the end of the match, and answer
        /// any request GetAutoresponse can handle. For example, a Runner response might lead to a
        /// single-pool credit request that is paid automatically and then to a menu of several
        /// actions; the loop stops there, and one Send carries both snapshots. With
        /// allowAutoResponse false, the first request always stops the loop.
        /// </summary>
        public void SubmitResponse( DecisionResponse response, bool allowAutoResponse = true )
        {
            if( TimingEngine.GetMatchState() == MatchState.Ended ) // Match concede or decking occured since last check...
                return;
            // Id increments are allowed only while responses are processed; they are switched off
            // again after the loop.
            GameState.IdGenerator.EnableIncrement = true;
            SubmitResponseInternal( response );

            while (true)
            {
                mCurrentRequest = null;
                RunUntilInput();

                bool canStillAutoRespond = allowAutoResponse;

                if (TimingEngine.GetMatchState() == MatchState.Ended)
                {
                    Asserts.True( mCurrentRequest == null );
                    break;
                }

                // RunUntilInput stores whatever DetermineLegalActions returns, so null here means
                // there was no decision to present. The engine's pending resolution-time actions
                // are then resolved with a null choice, after asserting that the list exists and
                // holds no set-aside cards, and the loop steps the engine again.
                if (mCurrentRequest == null)
                {
                    var resolutionTimeActions = TimingEngine.GetResolutionTimeActions();
                    Asserts.True(resolutionTimeActions != null);
                    Asserts.True(resolutionTimeActions.None(aa => aa.Card1?.Zone == CardInstanceZoneType.SetAside));
                    TimingEngine.RtaChosen( null );
                }
                else
                {
                    var autoResponse = canStillAutoRespond ? GetAutoresponse(mCurrentRequest) : null;
                    if (autoResponse == null)
                    {
                        break;
                    }

                    SubmitResponseInternal(autoResponse, isAutomatic: true);
                }
            }

            GameState.IdGenerator.EnableIncrement = false;
            Send();
        }

        /// <summary>
        /// Checks in a fixed order: credit-source requests, then auto-pump, then auto-break, then
        /// shortcuts for a single available choice, then a server selection with every option
        /// disabled. A null result means a player has to decide. A credit-source request always
        /// returns from its own branch, even when an auto-pump or auto-break card is set.
        /// </summary>
        DecisionResponse GetAutoresponse( DecisionRequest request )
        {
            // * Select Next Access HQ/R&D when only one kind is available
            // * Select no cards to access when min/max are zero
            // * Select single credit pool
            // * Pass priority after runner has acknowledged prevention

            var acreq = request as AvailableActionsRequest;
            var selectCredsRequest = request as SelectCreditSourcesRequest;
            if (selectCredsRequest != null)
            {
                // With only the credit pool as a source, the whole amount is taken from it. For
                // example, AmountToPay 3 gives one Pool source of 3.
                if (selectCredsRequest.LegalSources.Count == 1 &&
                    selectCredsRequest.LegalSources[ 0 ].Type == CreditSourceType.Pool)
                {
                    return new SelectCreditSourcesResponse()
                    {
                        ChosenSources = new List< CreditSource >()
                        {
                            new CreditSource()
                            {
                                Type = CreditSourceType.Pool,
                                Amount = selectCredsRequest.AmountToPay
                            }
                        }
                    };
                }

                // Nothing to pay, so an empty list of sources satisfies the request. Any other mix
                // of sources is left to the player.
                if (selectCredsRequest.AmountToPay == 0)
                {
                    return new SelectCreditSourcesResponse()
                    {
                        ChosenSources = new List< CreditSource >()
                    };
                }

                return null;
            }

            if (AutoPumpCard != null)
            {
                if ( acreq != null )
                {
                    var abilities = AutoPumpCard.GetFinalPaidAbilities();
                    Ability pumpAbility = null;
                    // Looks for exactly one ability tagged Pump. A second one clears the candidate
                    // and ends the search, so a card with two pump abilities stops auto-pump
                    // instead of guessing between them.
                    for ( int i = 0; i < abilities.Count; i++ )
                    {
                        var ab = abilities[ i ];
                        if ( ab.Tags.Contains( AbilityTag.Pump ) )
                        {
                            if ( pumpAbility != null )
                            {
                                pumpAbility = null;
                                break;
                            }
                            pumpAbility = ab;
                        }
                    }
                    if ( pumpAbility == null ) 
                        AutoPumpCard = null;
                    else
                    {
                        // Both actions have to be on offer. The AutoPump action for the card is
                        // only the signal to go on; the action actually chosen is the pump
                        // ability's own.
                        AvailableActionModel pumpAbilityAa = acreq.Actions.FirstOrDefault( aa => aa.AbilityId == pumpAbility.AbilityId );
                        AvailableActionModel autoPumpAa = acreq.Actions.FirstOrDefault( aa => 
                            aa.Card1Id == AutoPumpCard.InstanceID && aa.Type == PlayerActionType.AutoPump );

                        if ( pumpAbilityAa != null && autoPumpAa != null )
                        {
                            return new AvailableActionsResponse()
                            {
                                ChosenAction = pumpAbilityAa
                            };
                        }
                        else
                        {
                            AutoPumpCard = null;
                        }
                    }
                }
                else
                {
                    // Any request other than an actions menu ends auto-pump.
                    AutoPumpCard = null;
                }
            }

            // Reached only when auto-pump is not, or no longer, active, so pumping gets priority.
            // If auto-pump is cleared in this same call, breaking is tried straight after.
            if (AutoPumpCard == null && AutoBreakCard != null)
            {
                if ( acreq != null )
                {
                    var abilities = AutoBreakCard.GetFinalPaidAbilities();
                    Ability breakAbility = null;
                    // Same exactly-one rule as pumping, here for abilities tagged Icebreaking.
                    for ( int i = 0; i < abilities.Count; i++ )
                    {
                        var ab = abilities[ i ];
                        if ( ab.Tags.Contains( AbilityTag.Icebreaking ) )
                        {
                            if ( breakAbility != null )
                            {
                                breakAbility = null;
                                break;
                            }

                            breakAbility = ab;
                        }
                    }

                    if ( breakAbility == null ) 
                        AutoBreakCard = null;
                    else
                    {
                        AvailableActionModel breakAbilityAa = acreq.Actions.FirstOrDefault( aa => aa.AbilityId == breakAbility.AbilityId );
                        AvailableActionModel breakerAa = acreq.Actions.FirstOrDefault( aa => 
                            aa.Card1Id == AutoBreakCard.InstanceID && aa.Type == PlayerActionType.AutoBreak );

                        if ( breakAbilityAa != null && breakerAa != null )
                        {
                            return new AvailableActionsResponse()
                            {
                                ChosenAction = breakAbilityAa
                            };
                        }
                        else
                        {
                            AutoBreakCard = null;
                        }
                    }
                }
                else
                {
                    var selectSubsReq = request as SelectSubroutinesRequest;
                    if ( selectSubsReq != null )
                    {
                        Asserts.True(selectSubsReq.Cards.Count == 1, "We should probably only have one card in autobreak situations");

                        // Single throws unless exactly one card's options are present. The first
                        // Maximum options are chosen in order, so options [0,1,2] with Maximum 2
                        // give [0,1]. AutoBreakCard stays set for the next actions menu.
                        var allOptions = selectSubsReq.OptionsPerCard.Single();
                        var max = selectSubsReq.Maximum;
                        List< int > chosenSubs = allOptions.Take( max ).ToList();

                        return SelectSubroutinesResponse.FromRequestAndSubList( selectSubsReq, chosenSubs );
                    }
                    else
                    {
                        AutoBreakCard = null;
                    }

                }
            }

            if ( acreq != null )
            {
                // This shortcut and the next two apply only when the menu holds exactly one
                // action. The Run and PlayEventOrOp ones ignore the settings fields.
                if (AutopassPrevention && acreq.Actions.Count == 1 && acreq.Actions[ 0 ].Type == PlayerActionType.PassPrevention)
                {
                    return new AvailableActionsResponse()
                    {
                        ChosenAction = acreq.Actions[0]
                    };
                }

                if (acreq.Actions.Count == 1 && acreq.Actions.Single().Type == PlayerActionType.Run)
                {
                    return new AvailableActionsResponse()
                    {
                        ChosenAction = acreq.Actions.Single()
                    };
                }

                if (acreq.Actions.Count == 1 && acreq.Actions.Single().Type == PlayerActionType.PlayEventOrOp)
                {
                    return new AvailableActionsResponse()
                    {
                        ChosenAction = acreq.Actions.Single()
                    };
                }
            }
            else
            {
                var chooseCardsReq = request as ChooseCardsRequest;
                if ( chooseCardsReq != null )
                {
                    // A choice of zero to zero cards can only be answered with an empty list.
                    if ( chooseCardsReq.MinToChoose == 0 && chooseCardsReq.MaxToChoose == 0 )
                    {
                        return new ChooseCardsResponse() { ChosenCards = new List< int >() };
                    }
                }
                else
                {
                    var chooseNextAccessRequest = request as ChooseNextAccessRequest;
                    // Only a single offered kind is answered. A KnownCard choice also needs
                    // exactly one known card id; anything else falls through to null.
                    if ( chooseNextAccessRequest != null &&
                         AutochooseAccessWhenOneChoice &&
                         chooseNextAccessRequest.AvailableTypes.Count == 1)
                    {
                        if (chooseNextAccessRequest.AvailableTypes[0] == NextAccessChoiceType.NextHQ)
                            return new ChooseNextAccessResponse() { ChoiceType = NextAccessChoiceType.NextHQ };
                        else if (chooseNextAccessRequest.AvailableTypes[0] == NextAccessChoiceType.NextRnD)
                            return new ChooseNextAccessResponse() { ChoiceType = NextAccessChoiceType.NextRnD };
                        else if (chooseNextAccessRequest.AvailableTypes[0] == NextAccessChoiceType.KnownCard &&
                                 chooseNextAccessRequest.KnownCardIds.Count == 1)
                            return new ChooseNextAccessResponse()
                            {
                                ChoiceType = NextAccessChoiceType.KnownCard,
                                KnownCardId = chooseNextAccessRequest.KnownCardIds[ 0 ]
                            };
                    }
                }
            }

            // Autoselect none for ClosedSessionSelectPlayer
            var ssr = request as SelectServerRequest;
            // AllFalse on the enabled options means nothing can be picked. Any request type other
            // than SelectServerRequest never reaches this.
            if (ssr != null && ssr.EnabledOptions.AllFalse())
            {
                return new SelectServerResponse() { Choice = -1 };
            }

            return null;
        }

        /// <summary>
        /// Collects snapshots between Sends; Send copies the list and then clears it.
        /// </summary>
        List< GameStateModel > mQueuedGameStates = new List< GameStateModel >();
        /// <summary>
        /// Kept as a field and cleared before each use instead of being built anew for every
        /// snapshot.
        /// </summary>
        Dictionary< int, CardInstanceModel > mPreviousCardModelMap = new Dictionary< int, CardInstanceModel >();

        /// <summary>
        /// ToList copies the queue, so clearing it after the event does not empty the list inside
        /// the message. A message carries either a request or a match result. The assertions tie
        /// these to the match state: a request only while the match runs, no request only after it
        /// has ended.
        /// </summary>
        void Send()
        {
            var newMessage = new ServerToClientMessage();
            newMessage.GameStates = mQueuedGameStates.ToList();
            newMessage.GameLogEvents = PlayerLog.RetrieveQueuedLogEvents();

            if (mCurrentRequest != null)
            {
                Asserts.True(TimingEngine.GetMatchState() != MatchState.Ended);
                newMessage.Request = new ServerToClientRequest()
                {
                    Request = mCurrentRequest,
                    Side = mCurrentRequest.DecidingPlayer,
                    Type = mCurrentRequest.GetType().ToString()
                };
            }
            else
            {
                Asserts.True(TimingEngine.GetMatchState() == MatchState.Ended);
                newMessage.MatchEndedMessage = new MatchEndedMessage()
                {
                    Reason = TimingEngine.GetMatchEndReason(),
                    Winner = TimingEngine.GetMatchWinner()
                };
            }

            MessageCreated?.Invoke( newMessage );
            mQueuedGameStates.Clear();
        }
        
        /// <summary>
        /// Throws if no request is open or if the response does not satisfy it; the message
        /// includes both objects serialized with Newtonsoft.Json. Any exception from test writing
        /// is logged and a marker line is written, so the game goes on.
        /// </summary>
        void SubmitResponseInternal( DecisionResponse response, bool isAutomatic = false )
        {
            if (mCurrentRequest == null)
            {
                throw new Exception( "Response submitted with no request active" );
            }

            if ( !mCurrentRequest.IsSatisfiedBy( response, this ) )
            {
                throw new Exception(
                    $"{response} does not satisfy {mCurrentRequest}" +
                    $"\nRequest:{Newtonsoft.Json.JsonConvert.SerializeObject( mCurrentRequest )}" +
                    $"\nResponse:{Newtonsoft.Json.JsonConvert.SerializeObject( response )}" );
            }

            if ( EmitTestCode )
            {
                // Id increments are paused while test code is written and switched back on after
                // it.
                GameState.IdGenerator.EnableIncrement = false;
                try
                {
                    TestWriter.Submit( response, isAutomatic );
                }
                catch (Exception e)
                {
                    TestWriter.Emit( "TestWriter threw an exception here" );
                    Utilities.LogUnityError( $"Exception in test generation: {e}" );
                }
                GameState.IdGenerator.EnableIncrement = true;
            }

            // The interface is chosen by the request's deciding player, not by whoever sent the
            // response.
            var playerInterface = GetInterfaceBySide(mCurrentRequest.DecidingPlayer);

            if ( StorePreviousSessions )
            {
                // Taken before ExecuteResponse, so the snapshot shows the state just before this
                // response. The copy inherits the old mPreviousSession, which extends the chain by
                // one.
                mPreviousSession = CreateCopy();
            }

            playerInterface.ExecuteResponse( response );
        }

        /// <summary>
        /// Calls TimingEngine.Update until it reports a wait state, then computes the request and
        /// queues a snapshot. If the engine is already waiting, no Update happens at all. If the
        /// match ends during the loop, a snapshot is queued and mCurrentRequest is left untouched;
        /// the SubmitResponse loop has already set it to null.
        /// </summary>
        void RunUntilInput()
        {
            var iter = 0;
            while ( TimingEngine.GetWaitState() == null )
            {                
                iter++;
                TimingEngine.Update();
                
                // Handle match ending mid-update: e.g. deck out on draw, there's not going to be a request
                if (TimingEngine.GetMatchState() == MatchState.Ended)
                {
                    EnqueueGameStateChange();
                    return;
                }

                // With a debugger attached, this pauses on loop passes 296 to 300, so the stall
                // can be inspected before the throw.
                if ( iter > 295 && System.Diagnostics.Debugger.IsAttached )
                {
                    System.Diagnostics.Debugger.Break();
                }

                // Throws right after the 301st Update call, whether or not that call produced a
                // wait state.
                if ( iter > 300 )
                {
                    throw new Exception( "OMG we're stuck" );
                }
            }

            // The prompts are cleared before DetermineLegalActions runs, so only text set while
            // working out the new request can appear in the snapshot.
            GameState.Prompt = "";
            GameState.OpponentPrompt = "";
            GameState.PassInformation = "";
            // Has to come before EnqueueGameStateChange, because the model reads the current
            // request to price card actions.
            mCurrentRequest = mLegalActions.DetermineLegalActions();
            
            EnqueueGameStateChange();
        }

        /// <summary>
        /// Any side other than the two players gives null.
        /// </summary>
        PlayerInterface GetInterfaceBySide( PlayerSide side )
        {
            switch ( side )
            {
                case PlayerSide.Corporation:
                    return CorpInterface;
                case PlayerSide.Runner:
                    return RunnerInterface;
            }

            return null;
        }

        /// <summary>
        /// The first snapshot is queued in full. Each later one is a shallow copy whose Cards list
        /// holds only cards that are new, or that differ from the previous full model. For example,
        /// previous cards 1, 2, 3 and new cards 1 (unchanged), 2 (credits changed), 4 give a Cards
        /// list of [2, 4]. Card 3 simply disappears from Cards, while the zone id lists in the copy
        /// stay complete.
        /// </summary>
        void EnqueueGameStateChange()
        {
            if ( RecordGameStates )
            {
                // Id increments are paused while the model is built and switched back on at the
                // end.
                GameState.IdGenerator.EnableIncrement = false;
                var newModel = ConvertGameStateToModel( GameState, this );

                if ( mPreviousModel != null )
                {
                    var model = newModel.GetShallowCopy();
                    mPreviousCardModelMap.Clear();
                    for (int i = 0; i < mPreviousModel.Cards.Count; i++)
                    {
                        mPreviousCardModelMap.Add(mPreviousModel.Cards[i].InstanceId, mPreviousModel.Cards[i]);
                    }

                    model.Cards = new List< CardInstanceModel >();
                    foreach ( var card in newModel.Cards )
                    {
                        // @Performance Just get rid of this diff check
                        CardInstanceModel prevModel;
                        if ( mPreviousCardModelMap.TryGetValue( card.InstanceId, out prevModel ) )
                        {
                            if ( !CardInstanceModel.AreEqual( prevModel, card ) )
                                model.Cards.Add( card );
                        }
                        else
                        {
                            model.Cards.Add( card );
                        }
                    }

                    mQueuedGameStates.Add( model );
                }
                else
                {
                    mQueuedGameStates.Add( newModel );
                }

                // The baseline is the full new model, never the trimmed copy, so every diff is
                // taken against complete data.
                mPreviousModel = newModel;
                GameState.IdGenerator.EnableIncrement = true;
            }
        }
        /// <summary>
        /// Static clone statistics, summed over every session in the process.
        /// </summary>
        public static System.Diagnostics.Stopwatch s_cloneStopwatch = new System.Diagnostics.Stopwatch();
        public static int s_cloneCount = 0;
        public static double s_cloneElapsedMs = 0;
        public static double s_msPerTick = 1000.0 / System.Diagnostics.Stopwatch.Frequency;

        /// <summary>
        /// Builds a complete client model with a new GameStateId from a global counter. For each
        /// card, CreditCost starts from the cost that fits its category. If the open request is an
        /// actions menu with an action on that card, the first such action's Type decides the cost
        /// instead: a Rez action, for example, uses GetRezActionCost with that action's discounts
        /// and ignore flags in place of GetRezCost. Other action types keep the category cost.
        /// </summary>
        static GameStateModel ConvertGameStateToModel( CGameState gameState, GameSession gameSessionForExtraInfo )
        {
            var gameStateModel = new GameStateModel();

            gameStateModel.GameStateId = GameStateModel.NextGameStateId;
            GameStateModel.NextGameStateId++;

            gameStateModel.Cards = new List< CardInstanceModel >();

            foreach ( var card in gameState.AllCardInstances )
            {
                // Convert and add card data
                var cardModel = new CardInstanceModel();
                cardModel.AdvancementCost = card.GetFinalAdvancementCost();
                cardModel.AdvancementTokens = card.AdvancementTokens;
                cardModel.AgendaCounters = card.AgendaCounters;
                cardModel.AgendaPoints = card.GetFinalAgendaPoints();
                cardModel.CardState = card.CardState;
                cardModel.Credits = card.Credits;
                cardModel.BadPublicity = card.BadPublicity;
                // Set to -1 when the card has no host.
                cardModel.HostParent = card.HostParent?.InstanceID ?? -1;
                cardModel.InstanceId = card.InstanceID;
                cardModel.MemoryCost = card.GetFinalMemoryCost();
                cardModel.PowerCounters = card.PowerCounters;
                cardModel.Strength = card.GetFinalStrength();
                cardModel.Subtypes = card.GetFinalSubtypes();
                cardModel.Subroutines = card.GetFinalSubroutineTextList();
                // Paid interrupt abilities are added after the paid abilities, so both show as
                // usable abilities.
                cardModel.Abilities = card.GetFinalPaidAbilities().Concat( card.CardRules.GetPaidInterruptAbilities() )
                    .Select(pa => new AbilityModel
                    {
                        AbilityId = pa.AbilityId,
                        Text = pa.DescriptionString,
                        UnmodifiedCostString = pa.ActivationCost.ToString()
                    }).ToList();
                cardModel.Title = card.Info.Title;
                // A null trash cost is sent as 0.
                cardModel.TrashCost = card.GetFinalTrashCost() ?? 0;
                cardModel.VirusCounters = card.VirusCounters;
                cardModel.Zone = card.Zone;
                cardModel.VisibleToCorp = card.CanBeSeenByPlayer( PlayerSide.Corporation );
                cardModel.VisibleToRunner = card.CanBeSeenByPlayer( PlayerSide.Runner );
                cardModel.Flipped = card.Flipped;
                if (card.RunnerInstallable)
                {
                    cardModel.CreditCost = gameState.GetInstallRunnerCardCost( card ).Credits;
                }
                else if ( card.IsRezzableType )
                {
                    cardModel.CreditCost = gameState.GetRezCost( card ).Credits;
                }
                else if ( card.Info.Type == CardType.Event || card.Info.Type == CardType.Operation )
                {
                    cardModel.CreditCost = gameState.GetEventOrOpPlayCost( card ).Credits;
                }
                else
                {
                    cardModel.CreditCost = 0;
                }

                var req = gameSessionForExtraInfo.GetCurrentRequest() as AvailableActionsRequest;
                if ( req != null )
                {
                    // Only the first action that names this card is used.
                    var playCardModel = req.Actions.FirstOrDefault( a => a.Card1Id == card.InstanceID );
                    if ( playCardModel != null )
                    {
                        var playCard = new AvailableAction
                        {
                            Type = playCardModel.Type,
                            Card1 = gameState.GetInstanceFromId( playCardModel.Card1Id ),
                            IgnoreAllCosts = playCardModel.IgnoreAllCosts,
                            CreditCostModifier = playCardModel.CreditCostModifier,
                            InstallRezTotalDiscount = playCardModel.InstallRezTotalDiscount,
                            InstallDiscountAmount = playCardModel.InstallDiscountAmount,
                            IgnoreCreditCosts = playCardModel.IgnoreCreditCosts,
                            IgnoreInstallCosts = playCardModel.IgnoreInstallCosts,
                            IgnoreAdditionalCosts = playCardModel.IgnoreAdditionalCosts,
                            RemoveFromGameAfterResolvingEventOrOp = playCardModel.RemoveFromGameAfterResolvingEventOrOp,
                            FaceUp = playCardModel.FaceUp,
                        };

                        if ( playCard.Type == PlayerActionType.InstallRunner )
                        {
                            cardModel.CreditCost = gameState.GetInstallRunnerCardActionCost( playCard ).Credits;
                        }
                        else if ( playCard.Type == PlayerActionType.Rez )
                        {
                            cardModel.CreditCost = gameState.GetRezActionCost( playCard ).Credits;
                        }
                        else if ( playCard.Type == PlayerActionType.PlayEventOrOp )
                        {
                            cardModel.CreditCost = gameState.GetEventOrOpPlayActionCost( playCard ).Credits;
                        }
                    }
                }

                if (gameSessionForExtraInfo.ExposePlayerKnowledgeToClient)
                {
                    cardModel.CorpVisibilityOverride = card.CorpVisibilityOverride;
                    cardModel.RunnerVisibilityOverride = card.RunnerVisibilityOverride;
                }

                gameStateModel.Cards.Add( cardModel );
            }
            
            // Copied into a new dictionary so later changes to gameState.IdChanges do not alter a
            // model that is already queued.
            gameStateModel.IdChanges = new Dictionary<int, int>(gameState.IdChanges);
            gameStateModel.Effects = new List< RulesEffectModel >();

            gameStateModel.HQHand = gameState.HQ.Hand.GetIdListFromCardInstanceList();
            gameStateModel.HQIce = gameState.HQ.Ice.GetIdListFromCardInstanceList();
            gameStateModel.HQRoot = gameState.HQ.Root.GetIdListFromCardInstanceList();

            gameStateModel.RnDIce = gameState.RnD.Ice.GetIdListFromCardInstanceList();
            gameStateModel.RnDRoot = gameState.RnD.Root.GetIdListFromCardInstanceList();
            gameStateModel.RnDDeck = gameState.RnD.Deck.GetIdListFromCardInstanceList();

            gameStateModel.ArchivesIce = gameState.Archives.Ice.GetIdListFromCardInstanceList();
            gameStateModel.ArchivesRoot = gameState.Archives.Root.GetIdListFromCardInstanceList();

            // One list per remote server, in the same order as RemoteIds below.
            gameStateModel.RemoteIce = gameState.RemoteServers.Select(server => server.Ice.Select(ice => ice.InstanceID).ToList()).ToList();
            gameStateModel.RemoteInstalled = gameState.RemoteServers.Select(server => server.Root.Select(card => card.InstanceID).ToList()).ToList();

            gameStateModel.HQId = gameState.HQ.InstanceID;
            gameStateModel.RnDId = gameState.RnD.InstanceID;
            gameStateModel.ArchivesId = gameState.Archives.InstanceID;
            gameStateModel.RemoteIds = gameState.RemoteServers.Select(server => server.InstanceID).ToList();

            gameStateModel.Rig = gameState.Rig.GetIdListFromCardInstanceList();
            gameStateModel.Grip = gameState.GetGripForRevealOrTrash().GetIdListFromCardInstanceList();
            gameStateModel.Heap = gameState.Heap.GetIdListFromCardInstanceList();
            gameStateModel.Stack = gameState.Stack.GetIdListFromCardInstanceList();
            gameStateModel.RunnerScorePile = gameState.RunnerScorePile.GetIdListFromCardInstanceList();
            gameStateModel.CorpScorePile = gameState.CorpScorePile.GetIdListFromCardInstanceList();

            gameStateModel.RunnerExile = gameState.RunnerExile.GetIdListFromCardInstanceList();
            gameStateModel.CorpExile = gameState.CorpExile.GetIdListFromCardInstanceList();

            gameStateModel.ArchivesContents = gameState.Archives.Discard.GetIdListFromCardInstanceList();

            gameStateModel.CorpLookedAt = gameState.CorpLookedAt.SelectMany( kvp => kvp.Value )
                                                            .Select( c => c.InstanceID ).ToList();
            gameStateModel.RunnerLookedAt = gameState.RunnerLookedAt.SelectMany( kvp => kvp.Value )
                                                            .Select( c => c.InstanceID ).ToList();
            // During a search, the cards in the search pool are added to the searching player's
            // looked-at ids.
            if ( gameState.SearchParams?.SearchPlayer == PlayerSide.Corporation )
            {
                gameStateModel.CorpLookedAt.AddRange(gameState.SearchCardPool.Select(c => c.InstanceID).ToList());
            }
            if ( gameState.SearchParams?.SearchPlayer == PlayerSide.Runner )
            {
                gameStateModel.RunnerLookedAt.AddRange(gameState.SearchCardPool.Select(c => c.InstanceID).ToList());
            }

            // Searched cards are split by the side the card belongs to, not by who searched.
            gameStateModel.CorpSearched = gameSessionForExtraInfo.TimingEngine.GetSearchedCards()
                                                                 .Where( c => c.Info.Side == PlayerSide.Corporation )
                                                                 .ToList()
                                                                 .GetIdListFromCardInstanceList();

            gameStateModel.RunnerSearched = gameSessionForExtraInfo.TimingEngine.GetSearchedCards()
                                                                   .Where( c => c.Info.Side == PlayerSide.Runner )
                                                                   .ToList()
                                                                   .GetIdListFromCardInstanceList();

            gameStateModel.RunnerId = gameState.RunnerId.InstanceID;
            gameStateModel.CorpId = gameState.CorpId.InstanceID;

            gameStateModel.RunnerMaxClicks = gameState.GetFinalClickCount( PlayerSide.Runner );
            gameStateModel.RunnerRemainingClicks = gameState.GetRemainingClicks( PlayerSide.Runner );
            gameStateModel.CorpMaxClicks = gameState.GetFinalClickCount( PlayerSide.Corporation );
            gameStateModel.CorpRemainingClicks = gameState.GetRemainingClicks( PlayerSide.Corporation );
            
            gameStateModel.Tags = gameState.Tags;
            gameStateModel.CoreDamage = gameState.CoreDamage;
            gameStateModel.BadPublicity = gameState.BadPublicity;

            gameStateModel.RunnerCredits = gameState.RunnerCredits;
            gameStateModel.CorpCredits = gameState.CorpCredits;

            gameStateModel.RunnerBadPublicityCredits = gameState.RunnerBadPublicityCredits;

            gameStateModel.RunnerScore = gameState.RunnerScore;
            gameStateModel.CorpScore = gameState.CorpScore;
            gameStateModel.RunnerRequiredScore = gameState.GetWinningTotal( PlayerSide.Runner );
            gameStateModel.CorpRequiredScore = gameState.GetWinningTotal( PlayerSide.Corporation );

            gameStateModel.MaxRunnerMemory = gameState.GetTotalMemory();
            gameStateModel.UsedRunnerMemory = gameState.GetTotalMemoryUsed();
            gameStateModel.RunnerBaseLink = gameState.GetTotalBaseLink();

            gameStateModel.TraceBaseStrength = gameState.TraceBaseStrength;
            gameStateModel.TraceCorpBoost = gameState.TraceCorpBoost;            

            gameStateModel.ActivePlayer = gameState.GetActivePlayer();
            gameStateModel.PriorityState = gameSessionForExtraInfo.TimingEngine.GetPriorityState();
            gameStateModel.EncounterState = gameSessionForExtraInfo.TimingEngine.GetPlaceholderEncounterState();
            gameStateModel.RunState = gameSessionForExtraInfo.TimingEngine.GetRunState();
            gameStateModel.TurnState = gameSessionForExtraInfo.TimingEngine.GetTurnState();
            gameStateModel.MatchState = gameSessionForExtraInfo.TimingEngine.GetMatchState();

            // When the engine is not waiting, this falls back to player 0 and NoWait.
            gameStateModel.WaitPlayer = gameSessionForExtraInfo.TimingEngine.GetWaitState()?.Player ?? 0;
            gameStateModel.WaitReason = gameSessionForExtraInfo.TimingEngine.GetWaitState()?.Reason ?? WaitReason.NoWait;

            gameStateModel.BatchStack = new List< List< int > >();

            // Here and below, -1 means there is no such server or card.
            gameStateModel.RunServer = gameSessionForExtraInfo.TimingEngine.GetRunServer()?.InstanceID ?? -1;
            gameStateModel.BreachedServer = gameSessionForExtraInfo.TimingEngine.GetBreachedServer()?.InstanceID ?? -1;
            gameStateModel.EncounteredCardId = gameState.GetEncounteredIce()?.InstanceID ?? -1;
            gameStateModel.IceRemainingInRun = gameState.IceRemainingInRun;

            gameStateModel.AccessedCardId = gameState.AccessedCard?.InstanceID ?? -1;
            // A null list of accessed cards becomes an empty id list.
            gameStateModel.AllAccessedCardIds = (gameState.AccessedCards ?? new List< CardInstance >())
                                                .Select( ci => ci.InstanceID ).ToList();
            
            gameStateModel.AllAccessableCardIds = gameState.GetAccessableCards_ForClient();

            gameStateModel.NumberOfRandomAccessesRemaining = gameState.GetRandomAccessesRemaining_ForClient();

            // All three values come from the pending action of the topmost action procedure; each
            // falls back separately when any link in the chain is null.
            gameStateModel.PendingActionCardId =
                gameSessionForExtraInfo.TimingEngine.GetTopmostActionProcedure()?.PendingAction?.Card1?.InstanceID ?? -1;
            gameStateModel.PendingActionServerId =
                gameSessionForExtraInfo.TimingEngine.GetTopmostActionProcedure()?.PendingAction?.Server?.InstanceID ?? -1;
            gameStateModel.PendingActionType =
                gameSessionForExtraInfo.TimingEngine.GetTopmostActionProcedure()?.PendingAction?.Type
                ?? PlayerActionType.None;

            var brokenSubs = gameSessionForExtraInfo.TimingEngine.GetBrokenSubroutines();
            // Null is kept as null instead of becoming an empty list.
            gameStateModel.BrokenSubroutines = brokenSubs == null ? null : brokenSubs.ToList();

            gameStateModel.RnDSize = gameState.RnD.Deck.Count;
            gameStateModel.StackSize = gameState.Stack.Count;

            gameStateModel.ResolvingSubroutineIndex =
                gameSessionForExtraInfo.TimingEngine.GetResolvingSubroutineIndex();

            gameStateModel.Prompt = gameState.Prompt;
            gameStateModel.OpponentPrompt = gameState.OpponentPrompt;
            gameStateModel.PassInformation = gameState.PassInformation;

            return gameStateModel;
        }

        /// <summary>
        /// Builds a multi-line plain-text summary: turn and states, each side's resources and
        /// score, zone sizes, servers with the state of their ice and root cards, the Rig, and the
        /// engine's state stack. It only reads state.
        /// </summary>
        public string GetSummaryString()
        {
            var sb = new System.Text.StringBuilder();
            var gameState = GameState;
            var timing = TimingEngine;

            // Basic game state
            sb.AppendLine( $"Turn {gameState.TurnNumber} - Active Player: {timing.GetActivePlayer()}" );
            sb.AppendLine( $"Turn State: {timing.GetTurnState()} | Run State: {timing.GetRunState()}" );
            sb.AppendLine(
                $"Corp: {gameState.CorpCredits}c, {gameState.GetRemainingClicks( PlayerSide.Corporation )}/{gameState.GetFinalClickCount( PlayerSide.Corporation )} clicks, {gameState.CorpScore}/{gameState.GetWinningTotal( PlayerSide.Corporation )} points" );
            sb.AppendLine(
                $"Runner: {gameState.RunnerCredits}c (+{gameState.RunnerBadPublicityCredits} BP), {gameState.GetRemainingClicks( PlayerSide.Runner )}/{gameState.GetFinalClickCount( PlayerSide.Runner )} clicks, {gameState.RunnerScore}/{gameState.GetWinningTotal( PlayerSide.Runner )} points" );
            sb.AppendLine(
                $"Tags: {gameState.Tags}, Core Damage: {gameState.CoreDamage}, Bad Publicity: {gameState.BadPublicity}" );

            // Zone counts
            sb.AppendLine( "\nZones:" );
            sb.AppendLine( $"  R&D: {gameState.RnD.Deck.Count} cards" );
            // Archives are counted twice, once for face-down cards and once for all others.
            sb.AppendLine(
                $"  Archives: {gameState.Archives.Discard.Count(c => c.CardState == CardState.FaceDown)} facedown, {gameState.Archives.Discard.Count(c => c.CardState != CardState.FaceDown)} faceup" );
            sb.AppendLine( $"  Stack: {gameState.Stack.Count} cards" );
            sb.AppendLine( $"  Heap: {gameState.Heap.Count} cards" );
            sb.AppendLine( $"  HQ: {gameState.HQ.Hand.Count} cards" );
            sb.AppendLine( $"  Grip: {gameState.GetGripForRevealOrTrash().Count} cards" );

            // Server/ICE state
            sb.AppendLine( "\nBoard:" );
            foreach ( var server in  gameState.Servers )
            {
                string iceLine = string.Join( ", ", server.Ice.Select( i => i.Info.Title + (i.IsRezzed ? "[rezzed]" : "[unrezzed]") ) );
                // Root cards read rezzed if rezzed, otherwise faceup if face up, otherwise
                // unrezzed; ice shows only rezzed or unrezzed.
                string rootLine = string.Join( ", ", server.Root.Select( i => i.Info.Title + (i.IsRezzed? "[rezzed]" : (i.CardState == CardState.FaceUp ? "[faceup]" : "[unrezzed]") ) ) );
                sb.AppendLine( $"  {server}: ICE:({iceLine}) Root:({rootLine})" );
            }

            // Rig summary
            sb.AppendLine( "  Rig: " + string.Join( ", ", gameState.Rig.Select( c => c.Info.Title ) ) );

            // Breadcrumb stack (decisions made)
            sb.AppendLine( "\nBreadcrumbs:" );
            // Entries from DEBUG_GetStateStack are joined with " > " in the order it returns them.
            sb.AppendLine( "  " + string.Join( " > ", timing.DEBUG_GetStateStack().Select( s => s.ToString() ) ) );

            return sb.ToString();
        }
    }
}
