using System;
using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class FastTrack : CardRules
    {
        public override void OnInstantiate()
        {
            // play: search R&D for an agenda, reveal it and add it to HQ.
            CardDefinitionUtilities.Instruction_RevealAndAddSearchedCardToHand(CardDefinitionUtilities.Instruction_SearchDeckForOneCard(AddPlayAbility(), (data, card) => card.Info.Type == CardType.Agenda));
        }
    }
}
