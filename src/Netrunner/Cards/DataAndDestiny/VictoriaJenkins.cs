/*
 * Removes one Runner click while active and is worth 2 points in the Runner's score area. If it is
 * trashed while it is the accessed card, it moves itself into the Runner's score pile.
 */
using Netrunner.Engine;
using Newtonsoft.Json;

namespace Netrunner.Cards.DataAndDestiny
{
    public class VictoriaJenkins : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new ClickModifierStateEffect(-1, PlayerSide.Runner));

            AddStaticAbility_AlwaysActive(card => new WorthPointsInRunnerScoreAreaState(2));

            AddTriggeredAbility(EventTrigger.OnTrashed)
                .TriggerCondition(data => data.TriggerParameters.OriginalCard == data.GameState.AccessedCard)
                .Instruction()
                .Effects(data => new RulesEffect[] { new MoveCardsEffect(data.TriggerParameters.SubjectCard, CardInstanceZoneType.RunnerScorePile) });
        }
    }
}
