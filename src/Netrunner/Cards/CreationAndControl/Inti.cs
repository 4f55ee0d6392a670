/*
 * Defines a Barrier-breaking icebreaker with a standard break ability. Its pump boost lasts for
 * the whole run rather than a single encounter.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        class Inti : CardRules
        {
            public override void OnInstantiate()
            {
                StandardIcebreakingAbility(1, 1, Subtype.Barrier);
                StandardPumpAbility(2, 1, RulesScope.Run);
            }
        }
    }
}
