/*
 * Lets the Runner trash this card to avoid 1 tag.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Decoy : CardRules
    {
        public override void OnInstantiate()
        {
            PaidInterruptAbility_AvoidTags(Costs.TRASH, 1);
        }
    }
}
