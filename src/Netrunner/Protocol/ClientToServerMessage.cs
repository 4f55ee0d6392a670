/*
 * Messages a client sends to the server, with one field per kind of message: a match request or
 * friend match host request carrying both deck lists, a friend match join with its code, a
 * concession, or a response to a pending decision.
 */
namespace Netrunner.Protocol
{
    public class ClientToServerMessage
    {
        public RequestMatchMessage RequestMatchMsg;
        public RequestFriendMatchMessage RequestFriendMatchMsg;
        public JoinFriendMatchMessage JoinFriendMatchMsg;
        public ConcedeMessage ConcedeMsg;
        public ClientToServerResponse Response;
    }

    public class RequestMatchMessage
    {
        public string[] CorpDeckList;
        public string[] RunnerDeckList;
    }

    public class RequestFriendMatchMessage
    {
        public string[] CorpDeckList;
        public string[] RunnerDeckList;
    }

    public class JoinFriendMatchMessage
    {
        public string[] CorpDeckList;
        public string[] RunnerDeckList;
        public string FriendMatchCode;
    }

    public class ConcedeMessage
    {
    }

    public class ClientToServerResponse
    {
        // Held as object so that the concrete response's fields survive JSON; Type names the concrete class
        public object Response;
        public string Type;
    }
}
