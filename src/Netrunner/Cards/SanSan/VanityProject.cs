/*
 * Declares a card class that registers no abilities of its own, relying only on CardRules.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class VanityProject : CardRules
    {
    }
}
