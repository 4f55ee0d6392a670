/*
 * Runner card loaded with 18 credits on install and trashed once empty; for two clicks the runner
 * takes 6 of those credits and 1 tag.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class RogueTrading : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCredits(EventTrigger.OnInstall, 18);
            WhenCreditsEmpty_Trash();

            // 18 credits cover three uses: 18 to 12 to 6 to 0, and reaching 0 sets off the
            // empty-credits trash.
            Ability RogueTradingTrade = AddPaidAbility(new Costs()
            {
                Clicks = 2
            })
            .Description("Take 6credit from Rogue Trading and take 1 tag.")
            .Instruction();

            RogueTradingTrade.Effects(data => new RulesEffect[]
            {
                new TakeCreditsFromCardEffect(PlayerSide.Runner, 6, data.SourceCard),
                new TagsEffect(1)
            });
        }
    }
}
