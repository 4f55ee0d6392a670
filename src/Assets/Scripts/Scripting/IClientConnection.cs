/*
 * Abstracts a string connection: send, fetch received messages, check status, disconnect.
 */
using System.Collections.Generic;

public interface IClientConnection
{
    void Send(string str);
    List<string> RetrieveMessages();
    bool IsConnected();
    void Disconnect();
}
