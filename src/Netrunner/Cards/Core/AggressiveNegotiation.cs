/*
 * Allows play only once turn history holds an AgendaScoredRecord, then searches the deck for any
 * one card and adds it to hand.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AggressiveNegotiation : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.TurnHistory.Any<AgendaScoredRecord>());
            AddPlayAbility().Instruction_SearchDeckForOneCard((data, card) => true).Instruction_AddSearchedCardsToHand();
        }
    }
}
