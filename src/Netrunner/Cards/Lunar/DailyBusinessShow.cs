/*
 * Changes the Corporation's first draw of a turn. An interrupt raises the draw amount by one
 * before the draw resolves. A trigger after the draw then makes the Corporation pick one of the
 * drawn cards to move back to R&D.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class DailyBusinessShow : CardRules
    {
        public override void OnInstantiate()
        {
            ConfirmNoRezBeforeStartOfTurn = true;
            
            // The interrupt applies only when a pending effect is a Corporation DrawCardsEffect
            // and the turn history holds no Corporation card draw record yet.
            AddTriggeredInterruptAbility()
                .RelevanceCondition((data,effects) => effects.Any(e => e is DrawCardsEffect && ((DrawCardsEffect)e).mPlayer == PlayerSide.Corporation) && data.GameState.TurnHistory.None<CardDrawRecord>(r => r.Card.Info.Side == PlayerSide.Corporation))
                .Instruction()
                .Effects(data => new ModifyDrawAmountEffect(1));

            AddTriggeredAbility(EventTrigger.OnCardsDrawn)
                .TriggerCondition(data => data.GameState.TurnHistory.None<CardDrawRecord>(r => r.Card.Info.Side == PlayerSide.Corporation))
                .Instruction()
                .Targets_CorpPicksOneOf(data => data.TriggerParameters.SubjectCardList)
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.RnD, false));
        }
    }
}
