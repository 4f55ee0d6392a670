/*
 * Advanceable corporation card with two paid abilities, each of which trashes it: spending 1
 * advancement token gains 5 credits, and spending 2 gains 8.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class NGOFront : CardRules
    {
        public override void OnInstantiate()
        {
            // Both paid abilities spend advancement tokens, so the card is made advanceable first.
            StaticAbility_CanBeAdvanced();

            // Trash: Gain 5 credits
            Ability NGO5 = AddPaidAbility(new Costs()
            {
                TrashThis = true,
                AdvancementTokens = 1
            })
            .Description("Gain 5 {credit}.")
            .Instruction();

            NGO5.Effects(data =>
            {
                return new GainCreditsEffect(PlayerSide.Corporation, 5);
            });

            // Trash: Gain 8 credits
            Ability NGO8 = AddPaidAbility(new Costs()
            {
                TrashThis = true,
                AdvancementTokens = 2
            })
            .Description("Gain 8 {credit}.")
            .Instruction();

            // Same pattern as the 5-credit ability; only the token count and the amount differ.
            NGO8.Effects(data =>
            {
                return new GainCreditsEffect(PlayerSide.Corporation, 8);
            });
        }
    }
}
