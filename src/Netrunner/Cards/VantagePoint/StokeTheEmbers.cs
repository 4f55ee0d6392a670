/*
 * On score, gives the Corporation 3 credits and places 1 advancement counter on an advanceable
 * card it picks. When this card is installed from any zone other than HQ, it may be revealed to
 * give 2 credits and the same counter placement.
 */
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.VantagePoint {
  public class StokeTheEmbers : CardRules
  {
    public override void OnInstantiate() {
      AddTriggeredAbility(EventTrigger.OnScore)
          .Instruction()
          .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3))
          .Instruction()
          .Targets_CorpPicksOneOf(data => data.GameState.GetAdvanceableCards())
          .Effects(data => new MoveCounterEffect(1, CounterType.Advancement, source: null, destinationCard: data.GetTarget()));
      // This trigger can fire on other installs, so the condition first requires the installed
      // card to be this card.
      AddTriggeredAbility(EventTrigger.OnOtherCorpCardInstalled)
          .TriggerCondition(data => {
                if (data.TriggerParameters.SubjectCard != data.SourceCard)
                  return false;
                // Takes the latest move record this turn that put this card into CorpInstalled.
                // For example, a move from Archives passes, while a move from HQ or a missing
                // record fails.
                var installMoveRecord = data.GameState.TurnHistory
                                                    .Where<CardMovedRecord>(r => r.NewCardInZone == data.SourceCard && r.DestinationZone == CardInstanceZoneType.CorpInstalled)
                                                    .LastOrDefault();
                return installMoveRecord != null && installMoveRecord.SourceZone != CardInstanceZoneType.HQ;
              })
          .Optional()
          .Instruction()
          .Effects(data => new RevealEffect(PlayerSide.Corporation, data.SourceCard))
          .Instruction()
          .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2))
          .Instruction()
          .Targets_CorpPicksOneOf(data => data.GameState.GetAdvanceableCards())
          .Effects(data => new MoveCounterEffect(1, CounterType.Advancement, source: null, destinationCard: data.GetTarget()));
    }
  }
}
