/*
 * An operation playable only when an agenda scored this turn was not also installed this turn.
 * Playing it moves the card itself into the Corp's score pile, where a static ability makes it
 * worth 2 agenda points.
 */
using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.VantagePoint
{
    public class Myoshu : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data =>
            {
                // Each scored agenda is matched against this turn's install records by card, so an
                // agenda installed and scored in the same turn does not satisfy the condition.
                return data.GameState.TurnHistory.Any<AgendaScoredRecord>(asr =>
                {
                    return data.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard == asr.OriginalCard);
                });
            });
            AddPlayAbility()
                .Instruction()
                .Effects(data => new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.CorpScorePile));
            AddStaticAbility_AlwaysActive(card => new ModifyAgendaPointState(pData => {
                // Applies only to this card itself and only while it sits in the score pile;
                // anywhere else it contributes 0.
                return pData.CardSource == pData.CardToModify && pData.CardSource.Zone == CardInstanceZoneType.CorpScorePile ? 2 : 0;
            }));
        }
    }
}
