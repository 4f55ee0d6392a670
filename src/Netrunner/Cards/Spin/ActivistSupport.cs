/*
 * Adds two turn-start triggers: at the start of the Corp's turn, an untagged Runner takes 1 tag;
 * at the start of the Runner's turn, a Corp with zero total bad publicity gains 1.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.Spin
{
    public class ActivistSupport : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnCorpTurnBegin).AutoTrigger(AutoTriggerStep.TakeTags).Instruction().InstructionCondition(data => !data.GameState.IsRunnerTagged()).Effects(dat => new TagsEffect(1));
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).Instruction().InstructionCondition(data => data.GameState.GetTotalBadPublicity() == 0).Effects(dat => new BadPublicityEffect(1));
        }
    }
}
