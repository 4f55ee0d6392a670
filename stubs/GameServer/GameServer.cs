// Stand-in for the game's match server (not part of this project): matchmaking and friend matches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Netrunner.Engine;
using Netrunner.Protocol;
using Newtonsoft.Json;

namespace Netrunner.Server
{
    public class GameServer
    {
        private readonly CardDatabase mCardDatabase;
        private readonly Version mServerVersion;
        private readonly TcpListener mListener;
        private readonly Dictionary<string, Connection> mFriendHosts = new Dictionary<string, Connection>();
        private readonly object mLock = new object();
        private Connection mWaitingClient;
        private int mNextClientId;

        public GameServer(CardDatabase cardDatabase, int port, Version serverVersion)
        {
            mCardDatabase = cardDatabase;
            mServerVersion = serverVersion;
            mListener = new TcpListener(IPAddress.Any, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)mListener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            mListener.Start();
            StartThread(AcceptClients);
        }

        public void Stop()
        {
            mListener.Stop();
        }

        private static void StartThread(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    var connection = new Connection(Interlocked.Increment(ref mNextClientId), mListener.AcceptTcpClient());
                    Console.WriteLine($"Client {connection.Id} connected");
                    StartThread(() => Serve(connection));
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        private void Serve(Connection connection)
        {
            connection.Send(new ServerToClientMessage()
            {
                ConnectionInfoMsg = new ConnectionInfoMessage() { ClientId = connection.Id, ServerVersion = mServerVersion }
            });
            try
            {
                while (true)
                {
                    Handle(connection, JsonConvert.DeserializeObject<ClientToServerMessage>(connection.Reader.ReadString()));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }

            Console.WriteLine($"Client {connection.Id} disconnected");
            lock (mLock)
            {
                if (mWaitingClient == connection)
                {
                    mWaitingClient = null;
                }
                foreach (var code in mFriendHosts.Where(h => h.Value == connection).Select(h => h.Key).ToList())
                {
                    mFriendHosts.Remove(code);
                }
            }
            connection.Match?.Leave(connection);
            connection.Close();
        }

        private void Handle(Connection connection, ClientToServerMessage message)
        {
            Connection corp = null;
            lock (mLock)
            {
                if (message.RequestMatchMsg != null)
                {
                    if (mWaitingClient == null)
                    {
                        mWaitingClient = connection;
                        connection.CorpDeckList = message.RequestMatchMsg.CorpDeckList;
                        Console.WriteLine($"Client {connection.Id} waits for an opponent");
                    }
                    else
                    {
                        corp = mWaitingClient;
                        mWaitingClient = null;
                    }
                }
                else if (message.RequestFriendMatchMsg != null)
                {
                    var code = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
                    mFriendHosts[code] = connection;
                    connection.CorpDeckList = message.RequestFriendMatchMsg.CorpDeckList;
                    Console.WriteLine($"Client {connection.Id} hosts friend match {code}");
                    connection.Send(new ServerToClientMessage()
                    {
                        FriendMatchWaitingMessage = new FriendMatchWaitingMessage() { FriendMatchCode = code }
                    });
                }
                else if (message.JoinFriendMatchMsg != null)
                {
                    var code = message.JoinFriendMatchMsg.FriendMatchCode;
                    if (code == null || !mFriendHosts.Remove(code, out corp))
                    {
                        Console.WriteLine($"Client {connection.Id} asked for unknown friend match code {code}");
                        connection.Send(new ServerToClientMessage()
                        {
                            ErrorMessage = new ErrorMessage() { Text = $"No friend match with code {code}" }
                        });
                    }
                }
            }

            if (corp != null)
            {
                var runnerDeckList = (message.RequestMatchMsg?.RunnerDeckList ?? message.JoinFriendMatchMsg.RunnerDeckList).ToList();
                new Match(corp, connection).Start(runnerDeckList, corp.CorpDeckList.ToList(), mCardDatabase);
            }
            else if (message.Response != null || message.ConcedeMsg != null)
            {
                connection.Match?.Receive(connection, message);
            }
        }
    }
}
