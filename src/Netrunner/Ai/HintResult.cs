using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Generic;

namespace Netrunner.Ai {
    /// <summary>
    /// A general result bag: each producer fills only the fields it needs, and the rest stay at
    /// their defaults.
    /// </summary>
    public class HintResult {
        public List<AvailableActionModel> AvailableActionModels;
        public CardInstance CardInstance;
        public List<CardInstance> CardInstances;
        public int SimpleIndex;
        public Server Server;
        public List<Server> Servers;
        public CardType CardType;

        /// <summary>
        /// Null unless set; when set, it maps a session and a response to the session to use.
        /// </summary>
        public Func<GameSession, DecisionResponse, GameSession> SessionResponseOverride;

        // "Primary" Is basic relevant score e.g. a value determined for a server to access
        public double PrimaryScore;

        // "Secondary" sometimes there is another score in play to inform the first
        public double SecondaryScore;

        public double TertiaryScore;

        public int IntValue;

        public List<int> IntList;

        // Normally used to denote whether or not to inhibit harmful decisions
        public bool BooleanValue;

        public double DoubleValue;
    }
}
