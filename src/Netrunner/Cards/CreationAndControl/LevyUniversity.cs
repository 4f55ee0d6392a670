/*
 * Defines a Corp card whose paid ability costs a click and a credit. It searches R&D for one card
 * of type ICE and passes it to the reveal-and-add-to-hand step.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;
using System;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class LevyUniversity : CardRules
        {
            public override void OnInstantiate()
            {
                var ability = AddPaidAbility(new Costs()
                {
                    Clicks = 1,
                    Credits = 1
                })
                .Description("Search R&D for a piece of ice, reveal it, and add it to HQ. Shuffle R&D.");
                // The inner search call runs first, so the card it finds is available to the outer
                // reveal step.
                CardDefinitionUtilities.Instruction_RevealAndAddSearchedCardToHand(
                    CardDefinitionUtilities.Instruction_SearchDeckForOneCard(ability,
                                                     (_, card) => card.Info.Type == CardType.ICE));
            }
        }
    }
}
