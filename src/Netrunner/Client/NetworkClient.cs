/*
 * Connects to a match server on a background thread, which then reads length-prefixed strings into
 * a locked inbox until the connection drops or Disconnect clears the flag. Connected or
 * ConnectFailed is raised on that background thread, not on the caller's thread. Send writes and
 * flushes one string per call while holding a lock on the writer, and RetrieveMessages drains the
 * inbox. The volatile connected flag is the state shared by the reader thread and the callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Netrunner.Client
{
    /// <summary>
    /// Connection to a match server over TCP. Each message is a JSON string, framed as BinaryWriter writes strings
    /// (a 7-bit encoded byte length, then UTF-8).
    /// </summary>
    public class NetworkClient : IClientConnection
    {
        public event Action Connected;
        public event Action ConnectFailed;

        private TcpClient mClient;
        private BinaryWriter mWriter;
        private readonly List<string> mReceivedMessages = new List<string>();
        private readonly object mLock = new object();
        /// <summary>
        /// Written by the reader thread and by Disconnect, and read by every caller.
        /// </summary>
        private volatile bool mIsConnected;

        public void DirectConnectNonBlocking(string ipAddress, int port)
        {
            // A background thread does not keep the process alive; it owns both the blocking
            // connect and the read loop.
            var thread = new Thread(() => ConnectAndReceive(ipAddress, port));
            thread.IsBackground = true;
            thread.Start();
        }

        private void ConnectAndReceive(string ipAddress, int port)
        {
            BinaryReader reader;
            try
            {
                mClient = new TcpClient();
                // Connect blocks. Any failure closes the partly made client and raises
                // ConnectFailed, and the method returns without starting the read loop.
                mClient.Connect(ipAddress, port);
                var stream = mClient.GetStream();
                mWriter = new BinaryWriter(stream, Encoding.UTF8);
                reader = new BinaryReader(stream, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Could not connect to {ipAddress}:{port}: {e.Message}");
                mClient?.Close();
                ConnectFailed?.Invoke();
                return;
            }

            // The flag is set before Connected fires, so handlers can already Send.
            mIsConnected = true;
            Connected?.Invoke();

            try
            {
                while (mIsConnected)
                {
                    // ReadString blocks until a whole message arrives. Closing the client from
                    // Disconnect makes it throw, which ends the loop without a warning because the
                    // flag is already false.
                    var message = reader.ReadString();
                    lock (mLock)
                    {
                        mReceivedMessages.Add(message);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // A warning is logged only for drops that Disconnect did not cause.
                if (mIsConnected)
                {
                    Debug.LogWarning($"Connection to server lost: {e.Message}");
                }
            }

            mIsConnected = false;
        }

        public void Send(string str)
        {
            // Messages sent before the connection is up, or after it drops, are discarded rather
            // than queued.
            if (!mIsConnected)
            {
                Debug.LogWarning("Not connected; message dropped");
                return;
            }

            try
            {
                // The lock keeps strings from separate Send calls from interleaving on the stream.
                lock (mWriter)
                {
                    mWriter.Write(str);
                    mWriter.Flush();
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Debug.LogWarning($"Connection to server lost: {e.Message}");
                Disconnect();
            }
        }

        public List<string> RetrieveMessages()
        {
            lock (mLock)
            {
                var messages = new List<string>(mReceivedMessages);
                mReceivedMessages.Clear();
                return messages;
            }
        }

        public bool IsConnected()
        {
            return mIsConnected;
        }

        public void Disconnect()
        {
            // Clearing the flag first makes the reader thread treat the exception from Close as a
            // requested shutdown.
            mIsConnected = false;
            mClient?.Close();
        }
    }
}
