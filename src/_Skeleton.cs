namespace Netrunner.Engine {
public partial class CardInstance { }
public partial class Server { }
public partial class CentralServer : Server { }
public partial class HQ : CentralServer { }
public partial class RnD : CentralServer { }
public partial class Archives : CentralServer { }
public partial class RemoteServer : Server { }
public partial class StaticAbility { }
public partial class ReplacementEffect { public delegate void ReplacementDelegate(); }
public partial class AdditionalCost { }
public partial class AlternativeCost { }
public partial class TargetDefinition { }
public partial class NestedCost { }
public partial class ResolutionTimeChoice { }
public partial class OptionSelectionNode { }
public partial class NestedCostNode { }
public partial class ModeSelectionNode { }
public partial class ForeachLoopNode { }
public partial class ForLoopNode { }
public partial class BlockCreditPoolState { }
public partial class RevealedWhileAccessedState { }
}
namespace QuickJSON { public class JSONParser {} public class JSONValue {} }
namespace Netrunner.Cards.Ashes { public class HoshikoShiroUntoldProtagonist : Netrunner.Engine.CardRules {} }
namespace Netrunner.Cards.Elevation { public class DewiSubrotoputriPedagogicalDhalang : Netrunner.Engine.CardRules {} }
namespace Netrunner.Cards.SystemGateway { public class TheCatalystConventionBreaker : Netrunner.Engine.CardRules {} public class TheSyndicateProfitoverPrinciple : Netrunner.Engine.CardRules {} }
namespace Netrunner.Match { class X {} }
