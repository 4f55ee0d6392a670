/*
 * Defines a card that lets the Corporation search its deck for one agenda and, if one is found,
 * reveal it and move it to HQ. It then offers to install a card from HQ into a remote server.
 * Finally it creates a state that forbids scoring agendas for the rest of the turn. It cannot be
 * played if the previous turn contained a successful HQ run.
 */
using System.Linq;
using System.Collections.Generic;
using Netrunner.Protocol;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class DigitalRightsManagement : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition((data) => !data.GameState.LastTurnHistory.SuccessfulHQRun());

            CardDefinitionUtilities.Instruction_SearchDeckForOneCard(
                AddPlayAbility(), 
                (data, card)=>card.Info.Type == CardType.Agenda
            )
            .Instruction()
            .Effects(data => data.SearchedCards.Any() ? new RulesEffect[]{
                new RevealEffect(PlayerSide.Corporation, data.SearchedCards.Single()), 
                new MoveCardsEffect(data.SearchedCards.Single(), CardInstanceZoneType.Grip),
            } : new RulesEffect[]{ })
            .Instruction()
            .ResolutionTimeActions(DigitalRightsManagementRTA)
            .Instruction()
            .Effects((data)=>new StateCreationEffect(new CannotScoreAgendasState(), RulesScope.Turn));

            // Offers an install for each HQ card that can sit in a server root. R&D, HQ and
            // Archives are prohibited, so only remote servers remain. A pass action lets the
            // Corporation decline.
            AvailableAction[] DigitalRightsManagementRTA(AbilityInvocationData data)
            {
                return data.GameState.HQ.Hand.Where(ci => ci.CanBeInRoot)
                    .Select(ci => new AvailableAction(){ 
                        Type = PlayerActionType.InstallCorp, Card1 = ci,
                        ProhibitedServers = new List<Server>(){
                            data.GameState.RnD, data.GameState.HQ, data.GameState.Archives
                        }
                    })
                    .Append(new AvailableAction(){ Type = PlayerActionType.PassPriority })
                    .ToArray();
            }
        }
    }
}
