/*
 * Lowers each agenda in the Runner's score pile by 1 point, and is itself worth 2 points there.
 * When it is trashed while it is the accessed card, it moves to the Runner's score pile.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.OrderAndChaos
{
    public class TheBoard : CardRules
    {
        public override void OnInstantiate()
        {
            // Agendas in any other zone get a modifier of 0, so only the Runner's scored agendas
            // are lowered.
            AddStaticAbility(card => new ModifyAgendaPointState(pData => pData.CardToModify.Zone == CardInstanceZoneType.RunnerScorePile ? -1 : 0));
            AddStaticAbility_AlwaysActive(card => new WorthPointsInRunnerScoreAreaState(2));
            
            AddTriggeredAbility(EventTrigger.OnTrashed)
                .TriggerCondition(data => data.TriggerParameters.OriginalCard == data.GameState.AccessedCard)
                .Instruction()
                .Effects(data => new RulesEffect[]
                {
                    new MoveCardsEffect(data.TriggerParameters.SubjectCard, CardInstanceZoneType.RunnerScorePile, false)
                });
        }
    }
}
