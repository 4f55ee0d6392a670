/*
 * Defines a Corp card that grants an extra Corp click while active and is always worth 2 points in
 * the Runner's score area.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class DirectorHaas : CardRules
        {
            public override void OnInstantiate()
            {
                AddStaticAbility((card) => new ClickModifierStateEffect(1, PlayerSide.Corporation));
                AddStaticAbility_AlwaysActive((card) => new WorthPointsInRunnerScoreAreaState(2));
                // The trigger fires only when the trashed card is the card currently being
                // accessed, and the trashed card then moves to the Runner's score pile.
                AddTriggeredAbility(new EventTrigger[]{EventTrigger.OnTrashed})
                    .TriggerCondition((data) => data.TriggerParameters.OriginalCard == data.GameState.AccessedCard)
                    .Instruction()
                    .Effects((data) => new MoveCardsEffect(data.TriggerParameters.SubjectCard, CardInstanceZoneType.RunnerScorePile));
            }
        }
    }
}
