/*
 * Runs a match inside the process behind the IClientConnection interface that a remote connection
 * also implements. Send parses client JSON and either submits a decision response to the
 * GameSession or turns it into a concession. Every message the session raises, and every caught
 * exception turned into a match-ended error, is serialized and appended to an outgoing queue.
 * RetrieveMessages drains that queue, and the lock guards the list between Enqueue and draining.
 * The constructor also makes the new host the static Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Netrunner.Engine;
using Netrunner.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Netrunner.Client
{
    /// <summary>
    /// Hosts a match in process: the client talks to it as it would to a server, in the same JSON messages,
    /// and it plays them on its own GameSession.
    /// </summary>
    public class FakeHost : IClientConnection
    {
        /// <summary>
        /// Each constructor call overwrites this, so it refers to the most recently created host.
        /// </summary>
        public static FakeHost Instance;

        private readonly GameSession mGameSession;
        private readonly bool mNoisy;
        private readonly List<string> mOutgoingMessages = new List<string>();
        private readonly object mLock = new object();
        private bool mIsConnected = true;

        /// <summary>The side a human plays against the AI; None when both sides are human, or both are the AI.</summary>
        public PlayerSide HumanSide { get; set; }

        public FakeHost(List<string> runnerDeck, List<string> corpDeck, CardDatabase cardDatabase, bool noisy)
        {
            mNoisy = noisy;
            mGameSession = new GameSession(runnerDeck, corpDeck, cardDatabase);
            // Subscribed before StartGame runs, so messages raised from the first step of the game
            // are queued.
            mGameSession.MessageCreated += OnMessageCreated;
            Instance = this;
        }

        public GameSession GetGameSession()
        {
            return mGameSession;
        }

        public void Start(bool keepDeckOrder)
        {
            try
            {
                // StartGame receives the negation of keepDeckOrder. An exception here is queued as
                // an error message rather than thrown to the caller.
                mGameSession.StartGame(!keepDeckOrder);
            }
            catch (Exception e)
            {
                SendError(e);
            }
        }

        public void Send(string str)
        {
            if (mNoisy)
            {
                Debug.Log("FakeHost received: " + str);
            }

            // Deserialization is outside the try, so malformed JSON throws to the caller instead
            // of becoming an error message.
            var message = JsonConvert.DeserializeObject<ClientToServerMessage>(str);
            try
            {
                if (message.Response != null)
                {
                    // The response names its .NET type. An empty name, a name Type.GetType can't
                    // resolve, or a type not derived from DecisionResponse raises
                    // InvalidDataException, which the catch reports as an error message.
                    var responseType = string.IsNullOrEmpty(message.Response.Type) ? null : Type.GetType(message.Response.Type);
                    if (responseType == null || !typeof(DecisionResponse).IsAssignableFrom(responseType))
                    {
                        throw new InvalidDataException($"Unexpected response type '{message.Response.Type}'");
                    }

                    // The payload must be a JObject; it is built as the named concrete type before
                    // being submitted.
                    var response = (DecisionResponse)((JObject)message.Response.Response).ToObject(responseType);
                    mGameSession.SubmitResponse(response);
                }
                else if (message.ConcedeMsg != null)
                {
                    // A concession is ignored when no request is pending or the match has ended.
                    var request = mGameSession.GetCurrentRequest();
                    if (request != null && mGameSession.TimingEngine.GetMatchState() != MatchState.Ended)
                    {
                        // The human's side concedes when one is set; otherwise the side currently
                        // deciding does.
                        mGameSession.Concede(HumanSide != PlayerSide.None ? HumanSide : request.DecidingPlayer);
                    }
                }
            }
            catch (Exception e)
            {
                SendError(e);
            }
        }

        public List<string> RetrieveMessages()
        {
            lock (mLock)
            {
                // The queue is copied and cleared in one locked step, so each message is returned
                // once.
                var messages = new List<string>(mOutgoingMessages);
                mOutgoingMessages.Clear();
                return messages;
            }
        }

        public bool IsConnected()
        {
            return mIsConnected;
        }

        public void Disconnect()
        {
            mIsConnected = false;
        }

        private void OnMessageCreated(ServerToClientMessage message)
        {
            Enqueue(JsonConvert.SerializeObject(message));
        }

        private void SendError(Exception e)
        {
            // Reported as a match end with reason None and no winner, carrying only the exception
            // message.
            Debug.LogError("FakeHost: the match stopped on an exception: " + e);
            Enqueue(JsonConvert.SerializeObject(new ServerToClientMessage()
            {
                MatchEndedMessage = new MatchEndedMessage()
                {
                    Reason = MatchEndReason.None,
                    Winner = PlayerSide.None,
                    Error = e.Message
                }
            }));
        }

        private void Enqueue(string messageString)
        {
            if (mNoisy)
            {
                Debug.Log("FakeHost sent: " + messageString);
            }

            lock (mLock)
            {
                mOutgoingMessages.Add(messageString);
            }
        }
    }
}
