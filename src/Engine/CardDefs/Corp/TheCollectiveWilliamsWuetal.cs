using Netrunner.Actions;
using Netrunner.App;
using Netrunner.Engine;
using Netrunner.Engine.Interceptors.Data;
using Netrunner.Protocol;

namespace Netrunner.Cards {
  public class TheCollectiveWilliamsWuetal : CardRules {
  }
}
