/*
 * A barrier icebreaker with one standard breaking ability and no pump ability.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    class MorningStar : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 0, Subtype.Barrier);
        }
    }
}
