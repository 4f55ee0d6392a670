using Netrunner.Actions;
using Netrunner.Engine;
using Netrunner.Engine.Interceptors.Data;
using Netrunner.Protocol;

namespace Netrunner.Cards {
  public class ChronosProtocolSelectiveMindmappingHB : CardRules {
  }
}
