namespace Netrunner.Engine {
public partial class CardInstance { }
}
namespace QuickJSON { public class JSONParser {} public class JSONValue {} }
namespace Netrunner.Cards.Ashes { public class HoshikoShiroUntoldProtagonist : Netrunner.Engine.CardRules {} }
namespace Netrunner.Cards.Elevation { public class DewiSubrotoputriPedagogicalDhalang : Netrunner.Engine.CardRules {} }
namespace Netrunner.Cards.SystemGateway { public class TheCatalystConventionBreaker : Netrunner.Engine.CardRules {} public class TheSyndicateProfitoverPrinciple : Netrunner.Engine.CardRules {} }
