using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
    /// <summary>
    /// A Corp server.  Ice is ordered from the innermost (index 0) to the outermost (last index).
    /// Root holds the non-ice cards installed in the server (upgrades, and assets/agendas in a remote).
    /// </summary>
    public abstract class Server
    {
        public int InstanceID;

        public List<CardInstance> Ice = new List<CardInstance>();
        public List<CardInstance> Root = new List<CardInstance>();

        protected GameSession mGameSession;

        protected Server(GameSession gameSession, int id)
        {
            mGameSession = gameSession;
            InstanceID = id;
        }

        /// <summary>
        /// The cards in the server itself: HQ's hand, R&D's deck, Archives' discard.  A remote server has none.
        /// </summary>
        public abstract List<CardInstance> GetCardsInServer();

        /// <summary>
        /// The non-ice cards installed in the server
        /// </summary>
        public List<CardInstance> GetInstalledCards()
        {
            // Returns a copy, so callers can change it without altering Root.
            return new List<CardInstance>(Root);
        }

        public List<CardInstance> GetCardsInServerOrRoot()
        {
            // Server cards come first, then root cards. For a remote server this is only the root.
            return GetCardsInServer().Concat(Root).ToList();
        }

        public List<CardInstance> GetCardsInRootOrProtecting()
        {
            return Root.Concat(Ice).ToList();
        }

        /// <summary>
        /// Clones the server into the given conversion context.  Derived types convert their own card lists in PostConvert
        /// </summary>
        public Server Convert(ConversionContext context)
        {
            // This is a shallow clone. The shared lists are replaced below so the clone never
            // edits the original's Ice or Root.
            Server converted = (Server)this.MemberwiseClone();
            // The clone is registered before the lists are converted, so lookups of this server
            // during conversion find the clone.
            context.AddServer(this, converted);

            converted.mGameSession = context.GameSession;
            converted.Ice = context.GetCardInstanceList(Ice);
            converted.Root = context.GetCardInstanceList(Root);

            this.PostConvert(converted, context);

            return converted;
        }

        protected virtual void PostConvert(Server converted, ConversionContext context)
        {
        }
    }

    public abstract class CentralServer : Server
    {
        protected CentralServer(GameSession gameSession, int id)
            : base(gameSession, id)
        {
        }
    }

    public class HQ : CentralServer
    {
        public List<CardInstance> Hand = new List<CardInstance>();

        public HQ(GameSession gameSession, int id)
            : base(gameSession, id)
        {
        }

        public override List<CardInstance> GetCardsInServer()
        {
            // Returns the live list. Changes made by the caller change HQ itself.
            return Hand;
        }

        /// <summary>
        /// Each central server remaps its own card list, because the base Convert handles only Ice
        /// and Root.
        /// </summary>
        protected override void PostConvert(Server converted, ConversionContext context)
        {
            ((HQ)converted).Hand = context.GetCardInstanceList(Hand);
        }

        public override string ToString()
        {
            return "HQ";
        }
    }

    public class RnD : CentralServer
    {
        /// <summary>
        /// Index 0 is the top of R&D
        /// </summary>
        public List<CardInstance> Deck = new List<CardInstance>();

        public RnD(GameSession gameSession, int id)
            : base(gameSession, id)
        {
        }

        public override List<CardInstance> GetCardsInServer()
        {
            // Returns the live list, with the top card at index 0.
            return Deck;
        }

        protected override void PostConvert(Server converted, ConversionContext context)
        {
            ((RnD)converted).Deck = context.GetCardInstanceList(Deck);
        }

        public override string ToString()
        {
            return "R&D";
        }
    }

    public class Archives : CentralServer
    {
        public List<CardInstance> Discard = new List<CardInstance>();

        public Archives(GameSession gameSession, int id)
            : base(gameSession, id)
        {
        }

        public override List<CardInstance> GetCardsInServer()
        {
            return Discard;
        }

        protected override void PostConvert(Server converted, ConversionContext context)
        {
            ((Archives)converted).Discard = context.GetCardInstanceList(Discard);
        }

        public override string ToString()
        {
            return "Archives";
        }
    }

    public class RemoteServer : Server
    {
        /// <summary>
        /// Set when the server is removed from the game for being empty
        /// </summary>
        public bool Destroyed;

        public RemoteServer(GameSession gameSession, int id)
            : base(gameSession, id)
        {
        }

        public override List<CardInstance> GetCardsInServer()
        {
            // Returns a fresh empty list on each call, so adding to it changes nothing.
            return new List<CardInstance>();
        }

        public override string ToString()
        {
            // Numbered by position in the game state's remote server list. A server not in that
            // list shows as -1.
            return string.Format("Remote Server #{0}", mGameSession.GameState.RemoteServers.IndexOf(this));
        }
    }
}
