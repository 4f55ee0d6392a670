/*
 * Bundles a card with a server, a cost and an integer value; the constructor just stores all four.
 */
using Netrunner.Engine;

namespace Netrunner.Ai {
    public class CardComparisonData {
        public CardInstance Card;
        public Server Server;
        public Costs Cost;
        public int Value;
        public CardComparisonData(CardInstance card, Server server, Costs cost, int value)
        {
            Card = card;
            Server = server;
            Cost = cost;
            Value = value;
        }
    }
}
