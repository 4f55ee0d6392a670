/*
 * While installed, Red Herrings makes each agenda in the server being run cost 5 extra credits to
 * steal, when that server is this card's own. When the card is trashed, a new state scoped to the
 * run is created, tied to the server the card last sat in. This keeps the extra cost for the rest
 * of that run even though the card is gone.
 */
using System.Collections.Generic;
using System.Linq;

using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class RedHerrings : CardRules
    {
        public override void OnInstantiate()
        {
            // A null server means the state follows Owner.Server each time a cost is checked.
            AddStaticAbility(card => new RedHerringsState(null));

            AddTriggeredAbility(EventTrigger.OnTrashed)
                .Instruction()
                .Effects(data => new StateCreationEffect(new RedHerringsState(data.TriggerParameters.OriginalCard.LastServer), RulesScope.Run, null));
        }

        public class RedHerringsState : StateEffect
        {
            /// <summary>
            /// When not null, this pins the state to one server, so it no longer depends on where
            /// the owner card is.
            /// </summary>
            private Server mServer;

            public RedHerringsState(Server server)
            {
                mServer = server;
            }

            public override List<AdditionalCost> GetAdditionalCostModifier(CardInstance context, Server server)
            {
                // The server is valid when it is the pinned server, or, with no pin, the owner's
                // current server. Either way it must be the server under attack right now.
                bool validServer = (mServer != null && mServer == GameState.CurrentServer) || (mServer == null && Owner.Server == GameState.CurrentServer);
                List<AdditionalCost> costs = new List<AdditionalCost>();
                // The cost applies only to agenda cards found in the current server or its root.
                // For example, an agenda in a remote server whose grid is elsewhere gets no extra
                // cost.
                if (validServer && GameState.CurrentServer.GetCardsInServerOrRoot().Contains(context) && context.Info.Type == CardType.Agenda)
                {
                    costs.Add(new AdditionalCost("As an additional cost to steal this agenda, spend a 5{credit}. ", SpendingType.Steal, Costs.FromCredits(5)));
                }

                return costs;
            }
        }
    }
}
