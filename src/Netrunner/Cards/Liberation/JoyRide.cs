/*
 * Runs R&D, and when the run started by this card succeeds, the runner draws 5 cards.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class JoyRide : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunRnD(AddPlayAbility());
            CardDefinitionUtilities.Instruction_DrawCards(CardDefinitionUtilities.TriggerCondition_RunIsFromThisCard(
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnSuccessfulRun })), PlayerSide.Runner, 5);
        }
    }
}
