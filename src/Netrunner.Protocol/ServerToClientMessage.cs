using System.Collections.Generic;

namespace Netrunner.Protocol
{
    public class ServerToClientMessage
    {
        public List<GameStateModel> GameStates;
        public ServerToClientRequest Request;
        public List<GameLogEvent> GameLogEvents;
        public MatchEndedMessage MatchEndedMessage;
    }

    public class ServerToClientRequest
    {
        // Held as object so that the concrete request's fields survive JSON; Type names the concrete class
        public object Request;
        public PlayerSide Side;
        public string Type;
    }

    public class MatchEndedMessage
    {
        public MatchEndReason Reason;
        public PlayerSide Winner;
        public string Error;
    }
}
