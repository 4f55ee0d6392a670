/*
 * At the start of the corporation's turn, the corporation may trash this card to gain 3 credits
 * and draw 3 cards.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class RashidaJaheem : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnCorpTurnBegin)
                .Optional(),
                data => Costs.TRASH
                ).IfPaid().Instruction()
                .Effects(data =>
                {
                    // Both effects come from the single instruction that runs after the trash cost
                    // is paid.
                    return new RulesEffect[]
                    {
                        new GainCreditsEffect(PlayerSide.Corporation, 3),
                        new DrawCardsEffect(PlayerSide.Corporation, 3)
                    };
                });

        }
    }
}
