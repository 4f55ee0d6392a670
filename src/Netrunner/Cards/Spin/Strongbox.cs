/*
 * Defines a Corp card that makes stealing an agenda in its server cost an extra click. The static
 * StrongboxState has no stored server and follows the owner's own server. When the card is
 * trashed, a run-long StrongboxState bound to the owner's last server keeps the cost in force for
 * the rest of that run.
 */
using System.Collections.Generic;
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
using System;

namespace Netrunner
{
    namespace Cards.Spin
    {
        public class Strongbox : CardRules
        {
            public override void OnInstantiate()
            {
                AddStaticAbility((card) => new StrongboxState(null));
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnTrashed })
                    .Instruction()
                    .Effects((data) => new StateCreationEffect(
                        new StrongboxState(data.TriggerParameters.OriginalCard.LastServer),
                        RulesScope.Run));
            }

            public class StrongboxState : StateEffect
            {
                /// <summary>
                /// A null value means the owner's current server is used; otherwise this is the
                /// server captured when the card was trashed.
                /// </summary>
                private Server mServer;

                public StrongboxState(Server server)
                {
                    mServer = server;
                }

                public override List<AdditionalCost> GetAdditionalCostModifier(CardInstance context, Server server)
                {
                    bool serverMatch = (mServer != null && mServer == GameState.CurrentServer) || (mServer == null && Owner.Server == GameState.CurrentServer);

                    var additionalCosts = new List<AdditionalCost>();
                    // The extra click applies only when the server matches and the context is an
                    // agenda in the current server or its root. Any other case returns an empty
                    // list.
                    if (serverMatch && GameState.CurrentServer.GetCardsInServerOrRoot().Contains(context) && context.Info.Type == CardType.Agenda)
                    {
                        additionalCosts.Add(new AdditionalCost("As an additional cost to steal this agenda, spend a Click.", SpendingType.Steal, Costs.ONE_CLICK));
                    }
                    return additionalCosts;
                }
            }
        }
    }
}
