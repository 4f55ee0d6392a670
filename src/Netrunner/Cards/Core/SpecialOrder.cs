/*
 * The play ability searches the deck for one card whose subtypes include Icebreaker, then reveals
 * it and adds it to hand.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class SpecialOrder : CardRules
    {
        public override void OnInstantiate()
        {
            // The search helper runs on the play ability first. The reveal helper wraps its
            // result, so the nesting order sets the step order.
            CardDefinitionUtilities.Instruction_RevealAndAddSearchedCardToHand(
                    CardDefinitionUtilities.Instruction_SearchDeckForOneCard(AddPlayAbility(),
                                                                             (data, card) => card.GetFinalSubtypes()
                                                                                                 .Contains(Subtype
                                                                                                               .Icebreaker
                                                                                                          )))
                ;
        }
    }
}
