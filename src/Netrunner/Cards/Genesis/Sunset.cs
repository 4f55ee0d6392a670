/*
 * Lets the Corporation reorder the ice of one server. A first decision picks the server, a second
 * orders that server's ice, and SunsetEffect applies the resulting order.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Genesis
{
    public class Sunset : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            // Servers without ice are listed but disabled, so the chosen server has ice to order.
            // Both answers are read back later by their decision keys, which must match the names
            // given to Choice.
            AddPlayAbility().Instruction().Choice("SunsetServerChoice", data => new SelectServerRequest { DecidingPlayer = PlayerSide.Corporation, OptionIds = data.GameState.Servers.Select(s => s.InstanceID).ToList(), EnabledOptions = data.GameState.Servers.Select(s => s.Ice.Count > 0).ToList() }).Choice("SunsetICEChoice", data => new OrderCardsRequest { DecidingPlayer = PlayerSide.Corporation, CardIds = data.GameState.GetServerByID((data.DecisionResponses["SunsetServerChoice"] as SelectServerResponse).Choice).Ice.Select(ci => ci.InstanceID).ToList() }).Effects(data => new SunsetEffect((data.DecisionResponses["SunsetServerChoice"] as SelectServerResponse).Choice, data.GameState.GetInstanceListFromIds(data.GetTypedDecision<OrderCardsResponse>("SunsetICEChoice").OrderedCardIds)));
        }

        /// <summary>
        /// Holds the chosen server id and the cards in the order the Corporation returned.
        /// </summary>
        public class SunsetEffect : RulesEffect
        {
            private int mServerID;
            private List<CardInstance> mNewOrder;

            public SunsetEffect(int serverID, List<CardInstance> newOrder)
            {
                mServerID = serverID;
                mNewOrder = newOrder;
            }

            /// <summary>
            /// Each card is moved to the outermost position in turn, so the last card in the list
            /// ends outermost. For the order A, B, C, C becomes outermost and A the innermost of
            /// the moved ice.
            /// </summary>
            public override void OnActivate()
            {
                foreach (CardInstance ci in mNewOrder)
                    mGameSession.RulesInterface.MoveIceToServer_Outermost(ci, mGameSession.GameState.GetServerByID(mServerID));
            }
        }
    }
}
