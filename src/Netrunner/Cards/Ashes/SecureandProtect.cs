/*
 * Has a double cost. It searches the deck for one ice, then offers installing it three credits
 * cheaper, only outside every remote server.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class SecureandProtect : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();
            CardDefinitionUtilities.Instruction_SearchDeckForOneCard(AddPlayAbility(), (data, card) => card.Info.Type == CardType.ICE).Instruction()
            .ResolutionTimeActions(SecureandProtectRTA);
        }
    
        private AvailableAction[] SecureandProtectRTA(AbilityInvocationData data)
        {
            // SingleOrDefault gives null when the search found nothing, and then no install action
            // is offered.
            var resultCard = data.SearchedCards.SingleOrDefault();
            return resultCard is null
                ? new AvailableAction[] { } : new[]
            {
                new AvailableAction
                {
                    // All remote servers are prohibited, along with a null entry added by Append.
                    // The credit cost drops by 3.
                    Type = PlayerActionType.InstallCorp,
                    Card1 = resultCard,
                    CreditCostModifier = -3,
                    ProhibitedServers = data.GameState.RemoteServers.Cast<Server>().Append(null).ToList()
                }                
            };
        }
    }
}
