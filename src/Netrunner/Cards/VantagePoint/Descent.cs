/*
 * While in HQ, gives the card a paid ability costing 1 click and 1 credit that also trashes the
 * card. The ability draws a card, then reveals up to two agendas from HQ or Archives and shuffles
 * them into R&D. Once installed, the card may return to HQ at the start of the Corporation's turn,
 * and it carries an End the Run subroutine.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
  public class Descent : CardRules
  {
    public override void OnInstantiate() {
      Ability addPaidAbility = AddPaidAbility(new Costs {
        Clicks = 1, Credits = 1, TrashThis = true
      }).ActiveInZone(CardInstanceZoneType.HQ).Instruction();
      addPaidAbility.Effects(data => new DrawCardsEffect(PlayerSide.Corporation, 1)).Instruction().Targets(data => new TargetDefinition()
      { 
        ChoosingPlayer = PlayerSide.Corporation, Min = 0, Max = 2, 
        ValidTargets = data.GameState.HQ.Hand.Concat(data.GameState.Archives.Discard).Where(c => c.Info.Type == CardType.Agenda).ToList() 
      })
      .Effects(data => 
        { 
          var agendas = data.GetTargetList();
          // Min is 0, so the Corporation may pick no agendas. In that case the effect list is
          // empty and nothing is revealed or shuffled.
          return !agendas.Any() ? Array.Empty<RulesEffect>() : new RulesEffect[] { new RevealEffect(PlayerSide.Runner, agendas), 
            new ShuffleCardsIntoZoneEffect(agendas, CardInstanceZoneType.RnD) };
        });
      // This trigger is marked Optional and is active only while the card is installed. It moves
      // the card itself back to HQ.
      AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).Optional().ActiveInZone(CardInstanceZoneType.CorpInstalled).Instruction().Effects(data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.HQ, false));
      Subroutine_EndTheRun();
    }
  }
}
