// Stand-in for the game's match server (not part of this project): matchmaking, friend matches and the version check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
        private readonly Version mClientVersion;
        private readonly TcpListener mListener;
        private readonly TcpListener mHttpListener;
        private readonly Dictionary<string, Connection> mFriendHosts = new Dictionary<string, Connection>();
        private readonly object mLock = new object();
        private Connection mWaitingClient;
        private int mNextClientId;

        public GameServer(CardDatabase cardDatabase, int port, int httpPort, Version serverVersion, Version clientVersion)
        {
            mCardDatabase = cardDatabase;
            mServerVersion = serverVersion;
            mClientVersion = clientVersion;
            mListener = new TcpListener(IPAddress.Any, port);
            mHttpListener = new TcpListener(IPAddress.Any, httpPort);
        }

        public int Port
        {
            get { return ((IPEndPoint)mListener.LocalEndpoint).Port; }
        }

        public int HttpPort
        {
            get { return ((IPEndPoint)mHttpListener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            mListener.Start();
            mHttpListener.Start();
            StartThread(AcceptClients);
            StartThread(AnswerVersionChecks);
        }

        public void Stop()
        {
            mListener.Stop();
            mHttpListener.Stop();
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

        private void AnswerVersionChecks()
        {
            try
            {
                while (true)
                {
                    using (var client = mHttpListener.AcceptTcpClient())
                    {
                        AnswerVersionCheck(client.GetStream());
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        private void AnswerVersionCheck(NetworkStream stream)
        {
            try
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var requestLine = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                var path = requestLine.Length > 1 ? requestLine[1] : "";
                var status = "404 Not Found";
                var body = "";
                if (requestLine[0] == "GET" && path.StartsWith("/version/"))
                {
                    Console.WriteLine($"Version check from client {path.Substring("/version/".Length)}: server {mServerVersion}, client {mClientVersion}");
                    status = "200 OK";
                    body = JsonConvert.SerializeObject(new VersionInfo() { serverVersion = mServerVersion, clientVersion = mClientVersion });
                }

                var bytes = Encoding.UTF8.GetBytes(body);
                stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n"));
                stream.Write(bytes);
            }
            catch (IOException)
            {
            }
        }
    }
}
