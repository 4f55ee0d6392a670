/*
 * On score, the Corporation picks 0 to 3, draws that many cards, and may then move one HQ agenda
 * worth 1 point or less to its score pile.
 */
using System;
using System.Linq; 
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Kingmaking(Liberation 089)
        public class Kingmaking : CardRules
        {
            public override void OnInstantiate()
            {
                // The numeric choice is bounded 0 to 3 and made by the Corporation. Agendas are
                // judged on final points, so modified values count. Picking none gives an empty
                // target list and a null effect, so nothing moves. Example: choosing 2 draws two
                // cards before the agenda pick, so freshly drawn agendas are eligible.
                AddTriggeredAbility(EventTrigger.OnScore)
                    .Instruction()
                    .Choice(data => new NumericDecisionRequest() { Minimum = 0, Maximum = 3, DecidingPlayer = PlayerSide.Corporation })
                    .Effects(data => new DrawCardsEffect(PlayerSide.Corporation, data.GetNumericChoice()))
                    .Instruction()
                    .Targets_CorpPicksUpToOneOf(data => data.GameState.HQ.Hand.Where(card => card.Info.Type == CardType.Agenda && card.GetFinalAgendaPoints() <= 1))
                    .Effects(data => (data.GetTargetList().Any()) ? new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.CorpScorePile) : null)
                ;
            }
        }
    }
}
