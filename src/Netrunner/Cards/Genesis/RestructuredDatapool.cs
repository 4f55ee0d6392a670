/*
 * For one click, the corp starts a trace at strength 2; if it succeeds, the runner takes 1 tag.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class RestructuredDatapool : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.ONE_CLICK)
                .Description("Trace [2]– If successful, give the Runner 1 tag.")
                .Instruction_Trace(2, data => new TagsEffect(1));
        }
    }
}
