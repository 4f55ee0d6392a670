/*
 * An advanceable card with a click-and-trash ability that makes the Runner lose 4 credits per
 * advancement token, usable only with at least one token; three tokens cost 12.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class ReversedAccounts : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            AddPaidAbility(new Costs{Clicks = 1, TrashThis = true})
                .Description("The Runner loses 4{credit} for each advancement token on Reversed Accounts.")
                .AbilityCondition(data => data.SourceCard.AdvancementTokens >= 1)
                .Instruction()
                .Effects(data => new LoseCreditsEffect(PlayerSide.Runner, 4 * data.SourceCard.AdvancementTokens));
        }
    }
}
