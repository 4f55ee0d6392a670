/*
 * Declares a card rules class that adds no abilities of its own, so all behavior comes from
 * CardRules.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards {
  public class ChronosProtocolSelectiveMindmapping : CardRules {
  }
}
