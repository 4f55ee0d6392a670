/*
 * This card can be advanced. At the start of each Corp turn it turns one of its advancement tokens
 * into 4 credits and one card drawn. It can also be trashed, together with one token, for 3
 * credits.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class CharlotteCacador : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;

            StaticAbility_CanBeAdvanced();
            // The credits and the draw sit on the IfPaid branch, so once no advancement token is
            // left, the turn-start trigger gives nothing.
            CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnCorpTurnBegin),
                (data) => new Costs { AdvancementTokens = 1 }).IfPaid().Instruction()
                .Effects( (data) => new RulesEffect[]
                { new GainCreditsEffect(PlayerSide.Corporation, 4 ),
                   new DrawCardsEffect(PlayerSide.Corporation, 1 ) });

            Ability ab = AddPaidAbility(new Costs { TrashThis = true, AdvancementTokens = 1 }).Instruction();

            ab.Effects((data) => new GainCreditsEffect(PlayerSide.Corporation, 3));
        }
    }
}
