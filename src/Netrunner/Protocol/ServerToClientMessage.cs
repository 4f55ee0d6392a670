/*
 * Messages the server sends to a client, with one field per kind: connection info with the
 * client's id and the server version, a created match with its id and assigned side, a waiting
 * friend match's code, an error, lists of game state snapshots and log events, a decision request
 * for a side, or the end of a match with its reason, winner and error text.
 */
using System;
using System.Collections.Generic;

namespace Netrunner.Protocol
{
    public class ServerToClientMessage
    {
        public ConnectionInfoMessage ConnectionInfoMsg;
        public MatchCreatedMessage MatchCreatedMsg;
        public FriendMatchWaitingMessage FriendMatchWaitingMessage;
        public ErrorMessage ErrorMessage;
        public List<GameStateModel> GameStates;
        public ServerToClientRequest Request;
        public List<GameLogEvent> GameLogEvents;
        public MatchEndedMessage MatchEndedMessage;
    }

    public class ConnectionInfoMessage
    {
        public int ClientId;
        public Version ServerVersion;
    }

    public class MatchCreatedMessage
    {
        public Guid MatchId;
        public PlayerSide AssignedSide;
    }

    public class FriendMatchWaitingMessage
    {
        public string FriendMatchCode;
    }

    public class ErrorMessage
    {
        public string Text;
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
