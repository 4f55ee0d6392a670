namespace Netrunner.Engine {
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
namespace Netrunner.Protocol {
public partial class DecisionResponse { }
public partial class AvailableActionsResponse : DecisionResponse { }
public partial class ChooseCardsResponse : DecisionResponse { }
public partial class NumericDecisionResponse : DecisionResponse { }
public partial class SelectSimpleOptionResponse : DecisionResponse { }
public partial class SelectSubroutinesResponse : DecisionResponse { }
public partial class ChooseNextAccessResponse : DecisionResponse { }
public partial class SelectServerResponse : DecisionResponse { }
public partial class SelectCreditSourcesResponse : DecisionResponse { }
public partial class ChooseCardTypeResponse : DecisionResponse { }
public partial class SelectCardNameResponse : DecisionResponse { }
public partial class OrderCardsResponse : DecisionResponse { }
public partial class JackOutOrContinueDecisionResponse : DecisionResponse { }
public partial class GroupCardsResponse : DecisionResponse { }
public partial class SelectCreditSourcesRequest : DecisionRequest { }
public partial class OrderCardsRequest : DecisionRequest { }
public partial class GroupCardsRequest : DecisionRequest { }
public partial class GameStateModel { }
public partial class CardInstanceModel { }
public partial class AvailableActionModel { }
public partial class AbilityModel { }
public partial class RulesEffectModel { }
public partial class ServerToClientMessage { }
public partial class ServerToClientRequest { }
public partial class MatchEndedMessage { }

}
namespace QuickJSON { public class JSONParser {} public class JSONValue {} }
namespace Netrunner.Cards.Ashes { public class HoshikoShiroUntoldProtagonist : Netrunner.Engine.CardRules {} }
namespace Netrunner.Cards.Elevation { public class DewiSubrotoputriPedagogicalDhalang : Netrunner.Engine.CardRules {} }
namespace Netrunner.Cards.SystemGateway { public class TheCatalystConventionBreaker : Netrunner.Engine.CardRules {} public class TheSyndicateProfitoverPrinciple : Netrunner.Engine.CardRules {} }
namespace Netrunner.Match { class X {} }
public class GameLogEvent { public enum EventCategory {} public enum EventVerbosity {Standard} }
