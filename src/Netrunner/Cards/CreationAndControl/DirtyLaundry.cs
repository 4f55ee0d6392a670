/*
 * Defines a Runner event that starts a run on any server. When a run started by this card ends
 * successfully, it gives the Runner 5 credits.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class DirtyLaundry : CardRules
        {
            public override void OnInstantiate()
            {
                CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility());
                CardDefinitionUtilities.TriggerCondition_RunIsFromThisCard(AddTriggeredAbility(new[]
                        {EventTrigger.OnSuccessfulRunEnded}))
                    .Instruction()
                    .Effects((dtData) => new GainCreditsEffect(PlayerSide.Runner, 5));
            }
        }
    }
}
