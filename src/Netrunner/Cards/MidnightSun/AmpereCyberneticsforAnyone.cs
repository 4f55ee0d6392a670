/*
 * A card rules class that adds no abilities of its own to the base.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class AmpereCyberneticsforAnyone : CardRules
    {
    }
}
