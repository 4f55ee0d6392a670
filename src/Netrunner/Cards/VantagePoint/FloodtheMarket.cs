/*
 * Play ability with a doubled additional cost. The Corporation picks one advanceable card, which
 * receives as many advancement counters as NumRemotesWithRootAndIce returns.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.VantagePoint
{
  public class FloodtheMarket : CardRules
  {
    public override void OnInstantiate() {
      AdditionalCost_Double();
      CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPlayAbility().Instruction(), data => data.GameState.GetAdvanceableCards()).Effects(data => new MoveCounterEffect(NumRemotesWithRootAndIce(data), CounterType.Advancement, null, data.GetTarget()));
    }

    private int NumRemotesWithRootAndIce(AbilityInvocationData data) {
      // Counts only remotes with both a root card and ice. For example, three remotes where one
      // has no ice give 2.
      return data.GameState.RemoteServers.Count(rs => rs.Root.Any() && rs.Ice.Any());
    }
  }
}
