// Stand-in for the game's match server (not part of this project): a match between two connected clients on a GameSession.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Netrunner.Engine;
using Netrunner.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Netrunner.Server
{
    public class Connection
    {
        public readonly int Id;
        public readonly BinaryReader Reader;
        public string[] CorpDeckList;
        public Match Match;
        public PlayerSide Side;

        private readonly TcpClient mClient;
        private readonly BinaryWriter mWriter;

        public Connection(int id, TcpClient client)
        {
            Id = id;
            mClient = client;
            Reader = new BinaryReader(client.GetStream(), Encoding.UTF8);
            mWriter = new BinaryWriter(client.GetStream(), Encoding.UTF8);
        }

        public void Send(ServerToClientMessage message)
        {
            try
            {
                lock (mWriter)
                {
                    mWriter.Write(JsonConvert.SerializeObject(message));
                    mWriter.Flush();
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }

        public void Close()
        {
            mClient.Close();
        }
    }

    public class Match
    {
        private readonly Guid mId = Guid.NewGuid();
        private readonly Connection mCorp;
        private readonly Connection mRunner;
        private readonly object mLock = new object();
        private GameSession mGameSession;
        private bool mEnded;

        public Match(Connection corp, Connection runner)
        {
            mCorp = corp;
            mRunner = runner;
            corp.Match = this;
            corp.Side = PlayerSide.Corporation;
            runner.Match = this;
            runner.Side = PlayerSide.Runner;
        }

        public void Start(List<string> runnerDeckList, List<string> corpDeckList, CardDatabase cardDatabase)
        {
            lock (mLock)
            {
                Console.WriteLine($"Match {mId} created: client {mCorp.Id} is the Corp, client {mRunner.Id} the Runner");
                foreach (var connection in new[] { mCorp, mRunner })
                {
                    connection.Send(new ServerToClientMessage()
                    {
                        MatchCreatedMsg = new MatchCreatedMessage() { MatchId = mId, AssignedSide = connection.Side }
                    });
                }

                Run(() =>
                {
                    mGameSession = new GameSession(runnerDeckList, corpDeckList, cardDatabase);
                    mGameSession.MessageCreated += OnMessageCreated;
                    mGameSession.StartGame(true);
                });
            }
        }

        public void Receive(Connection sender, ClientToServerMessage message)
        {
            lock (mLock)
            {
                if (mEnded)
                {
                    return;
                }

                if (message.Response != null)
                {
                    var request = mGameSession.GetCurrentRequest();
                    if (request == null || request.DecidingPlayer != sender.Side)
                    {
                        Console.WriteLine($"Match {mId}: ignored a response from client {sender.Id}, whose side does not decide");
                        return;
                    }

                    var responseType = typeof(DecisionResponse).Assembly.GetType(message.Response.Type);
                    Run(() => mGameSession.SubmitResponse((DecisionResponse)((JObject)message.Response.Response).ToObject(responseType)));
                }
                else if (message.ConcedeMsg != null)
                {
                    Console.WriteLine($"Match {mId}: client {sender.Id} concedes");
                    Run(() => mGameSession.Concede(sender.Side));
                }
            }
        }

        public void Leave(Connection leaver)
        {
            lock (mLock)
            {
                if (!mEnded)
                {
                    Console.WriteLine($"Match {mId}: client {leaver.Id} left; the {leaver.Side} concedes");
                    Run(() => mGameSession.Concede(leaver.Side));
                }
            }
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine($"Match {mId} stopped on an exception: {e}");
                OnMessageCreated(new ServerToClientMessage()
                {
                    MatchEndedMessage = new MatchEndedMessage() { Reason = MatchEndReason.None, Winner = PlayerSide.None, Error = e.Message }
                });
            }
        }

        private void OnMessageCreated(ServerToClientMessage message)
        {
            var withoutRequest = new ServerToClientMessage()
            {
                GameStates = message.GameStates,
                GameLogEvents = message.GameLogEvents,
                MatchEndedMessage = message.MatchEndedMessage
            };
            foreach (var connection in new[] { mCorp, mRunner })
            {
                connection.Send(message.Request == null || message.Request.Side == connection.Side ? message : withoutRequest);
            }

            if (message.MatchEndedMessage != null)
            {
                mEnded = true;
                var ended = message.MatchEndedMessage;
                Console.WriteLine($"Match {mId} ended: " + (ended.Error != null ? "error: " + ended.Error : $"the {ended.Winner} wins ({ended.Reason})"));
                mCorp.Close();
                mRunner.Close();
            }
        }
    }
}
