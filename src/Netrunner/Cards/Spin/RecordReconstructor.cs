/*
 * After a successful run on Archives, if Archives' discard holds a face-up card, registers a
 * breach replacement. In it the Runner may pick one face-up card there and move it to R&D.
 */
using Netrunner.Engine;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class RecordReconstructor : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                    .TriggerCondition(data => data.GameState.CurrentServer is Archives)
                    .AbilityCondition(data => data.GameState.Archives.Discard.Any(card => card.CardState == CardState.FaceUp))
                    .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        private Ability BreachReplacementGenerator()
        {
            return CardDefinitionUtilities.Targets_RunnerPicksOneOf(
                CreateBreachReplacementTrigger().Optional().Instruction(),
                data => data.GameState.Archives.Discard.Where(card => card.CardState == CardState.FaceUp)
                ).Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.RnD, true));
        }
    }
}
