/*
 * Runs a GameServer on loopback and connects NetworkClient players to test friend matches. A host
 * requests a friend match and gets a code. A second player joining with an unknown code gets an
 * error naming that code. A third joins with the right code: both players get the same match with
 * the host as corp, and only the corp, who decides first, receives a request in the first state
 * message. The server is stopped in finally whether or not the asserts pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Netrunner.Client;
using Netrunner.Engine;
using Netrunner.Protocol;
using Netrunner.Server;
using Newtonsoft.Json;
using Xunit;

namespace Netrunner.Tests
{
    public class GameServerTests
    {
        /// <summary>
        /// Wraps a NetworkClient that is connected and has passed the server's version check by the
        /// time the constructor returns.
        /// </summary>
        class Player
        {
            public readonly NetworkClient Client = new NetworkClient();
            /// <summary>
            /// Holds messages already pulled from the client but not yet returned by Next, since
            /// one retrieve can return several.
            /// </summary>
            readonly Queue<string> mReceived = new Queue<string>();

            public Player(GameServer server)
            {
                var connected = new ManualResetEventSlim();
                Client.Connected += connected.Set;
                Client.DirectConnectNonBlocking("127.0.0.1", server.Port);
                Assert.True(connected.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(NetrunnerGlobals.ServerVersion, Next().ConnectionInfoMsg.ServerVersion);
            }

            public ServerToClientMessage Next()
            {
                // Polls every 10 ms for up to 30 seconds and fails the test on timeout; otherwise
                // returns the oldest queued message.
                for (var deadline = DateTime.Now.AddSeconds(30); mReceived.Count == 0; Thread.Sleep(10))
                {
                    Assert.True(DateTime.Now < deadline, "no message from the server");
                    Client.RetrieveMessages().ForEach(mReceived.Enqueue);
                }
                return JsonConvert.DeserializeObject<ServerToClientMessage>(mReceived.Dequeue());
            }

            public void Send(ClientToServerMessage message)
            {
                Client.Send(JsonConvert.SerializeObject(message));
            }
        }

        /// <summary>
        /// Builds a join request that sends both shipped deck lists with the given code.
        /// </summary>
        static ClientToServerMessage Join(string code)
        {
            return new ClientToServerMessage()
            {
                JoinFriendMatchMsg = new JoinFriendMatchMessage()
                {
                    CorpDeckList = MatchDriver.ReadDeck("Corp").ToArray(),
                    RunnerDeckList = MatchDriver.ReadDeck("Runner").ToArray(),
                    FriendMatchCode = code
                }
            };
        }

        [Fact]
        public void FriendMatchSendsTheRequestOnlyToTheDecidingSide()
        {
            var server = new GameServer(MatchDriver.Database, 0, NetrunnerGlobals.ServerVersion);
            server.Start();
            try
            {
                var host = new Player(server);
                host.Send(new ClientToServerMessage()
                {
                    RequestFriendMatchMsg = new RequestFriendMatchMessage()
                    {
                        CorpDeckList = MatchDriver.ReadDeck("Corp").ToArray(),
                        RunnerDeckList = MatchDriver.ReadDeck("Runner").ToArray()
                    }
                });
                var code = host.Next().FriendMatchWaitingMessage.FriendMatchCode;

                var stranger = new Player(server);
                // A join with an unknown code must be answered by an error message that repeats
                // the code.
                stranger.Send(Join("NOSUCHCODE"));
                Assert.Contains("NOSUCHCODE", stranger.Next().ErrorMessage.Text);

                var joiner = new Player(server);
                joiner.Send(Join(code));
                // After the join, the host's next message is MatchCreated, so nothing else reached
                // the host while it waited.
                var hostMatch = host.Next().MatchCreatedMsg;
                var joinerMatch = joiner.Next().MatchCreatedMsg;
                Assert.Equal(PlayerSide.Corporation, hostMatch.AssignedSide);
                Assert.Equal(PlayerSide.Runner, joinerMatch.AssignedSide);
                Assert.Equal(hostMatch.MatchId, joinerMatch.MatchId);

                // The first state message goes to both players. Only the corp's copy carries a
                // request, and both copies hold the same number of game states.
                var toHost = host.Next();
                var toJoiner = joiner.Next();
                Assert.Equal(PlayerSide.Corporation, toHost.Request.Side);
                Assert.Null(toJoiner.Request);
                Assert.Equal(toHost.GameStates.Count, toJoiner.GameStates.Count);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
