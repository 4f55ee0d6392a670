/*
 * Adds one base link, and when another card with the Icebreaker subtype but without AI is
 * installed, gives that card +2 strength until the turn ends.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class CybertrooperTalut : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new BaseLinkModifierStateEffect(+1));
            // The state captures the installed card and compares it with each card being modified,
            // so only that icebreaker gets +2 and every other card 0.
            AddTriggeredAbility(EventTrigger.OnOtherInstalled).TriggerCondition(
                data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.Icebreaker) &&
                    !data.TriggerParameters.SubjectCard.GetFinalSubtypes().Contains(Subtype.AI)).Instruction().Effects(
                    data => new StateCreationEffect(new ModifyCardStrengthState(stateData => data.TriggerParameters.SubjectCard == stateData.CardToModify ? 2 : 0), RulesScope.Turn));
        }
    }
}
