using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    public class ChairmanHiro : CardRules
    {
        /// <summary>
        /// Only the trash trigger is conditional. Matching OriginalCard against AccessedCard means
        /// trashing it outside an access never moves it to the Runner's score pile.
        /// </summary>
        public override void OnInstantiate()
        {
            // The Runner's maximum hand size is reduced by 2.
            AddStaticAbility(card => new MaxHandSizeModifierStateEffect(-2, PlayerSide.Runner));

            // Worth 2 agenda points in the Runner's score area.
            AddStaticAbility_AlwaysActive(card => new WorthPointsInRunnerScoreAreaState(2));

            // When trashed while being accessed, it is added to the Runner's score area.
            AddTriggeredAbility(EventTrigger.OnTrashed)
                .TriggerCondition(data => data.TriggerParameters.OriginalCard == data.GameState.AccessedCard)
                .Instruction().Effects(data => new RulesEffect[]
                {
                    new MoveCardsEffect(data.TriggerParameters.SubjectCard, CardInstanceZoneType.RunnerScorePile, false)
                });
        }
    }
}
