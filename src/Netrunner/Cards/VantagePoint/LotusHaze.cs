/*
 * On score, places 3 agenda counters on the scored card. A paid ability that spends 1 of those
 * counters lets the Corporation pick a rezzed installed upgrade and then a server. The upgrade is
 * then moved to the chosen server.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.VantagePoint {
  public class LotusHaze : CardRules {
    public override void OnInstantiate() {
      AddTriggeredAbility(EventTrigger.OnScore)
          .Instruction()
          .Effects(data => new MoveCounterEffect(3, CounterType.Agenda, source: null, destinationCard: data.TriggerParameters.SubjectCard));

      AddPaidAbility(new Costs() {AgendaCounters = 1})
          .Description("Move 1 rezzed upgrade to the root of another server.")
          .Instruction()
          .Targets_CorpPicksOneOf(data => data.GameState.GetInstalledCorpCards()
                                                      .Where(ci => ci.Info.Type == CardType.Upgrade)
                                                      .Where(ci => ci.IsRezzed))
          .Choice(data => new SelectServerRequest() {
                                  DecidingPlayer = PlayerSide.Corporation,
                                  OptionIds = data.GameState.Servers
                                                  .Where(s => s != data.GetTargetOrNull()?.Server)
                                                  .Select(s => s.InstanceID)
                                                  .ToList(),
                                  EnabledOptions = data.GameState.Servers
                                                        .Where(s => s != data.GetTargetOrNull()?.Server)
                                                        .Select(s => true)
                                                        .ToList()
                              })
          .Effects(data =>
              new MoveCardsEffect(data.GetTarget(), data.GetChosenServer()));
    }
  }
}
