/*
 * When the run passes all ice on this card's server, a psi game starts; the ability tied to this
 * card's differing psi bids ends the run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class CapriceNisei : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.TriggerCondition_RunOnThisServer(AddTriggeredAbility(EventTrigger.OnAllIcePassed)).Instruction().Effects(data => new PsiEffect());
            CardDefinitionUtilities.Instruction_EndTheRun(TriggeredAbility_ThisCard_PsiDifferent());
        }
    }
}
