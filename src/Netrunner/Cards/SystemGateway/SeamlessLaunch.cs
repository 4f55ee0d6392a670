/*
 * A play effect that places two advancement counters on an installed Corporation card the
 * Corporation picks. Cards installed this turn can't be picked.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;

namespace Netrunner.Cards.SystemGateway
{
    // ID 6152
    public class SeamlessLaunch : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPlayAbility().Instruction(), data => GetCorpCardsNotInstalledThisTurn(data.GameState)).Effects(
                data => new MoveCounterEffect(2, CounterType.Advancement, null, data.GetTarget())
            );
        }

        /// <summary>
        /// Matches InstanceID against every InstallRecord in the turn history. If every installed
        /// card was installed this turn, the list is empty.
        /// </summary>
        private List<CardInstance> GetCorpCardsNotInstalledThisTurn(CGameState gameState)
        {
            return gameState.GetInstalledCorpCards().FindAll(ci => gameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.InstanceID == ci.InstanceID));
        }
    }
}
