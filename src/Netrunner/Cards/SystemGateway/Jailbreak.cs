/*
 * Event that starts a run on HQ or R&D through the shared helper and rewards a successful run on
 * either one.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    // Event
    public class Jailbreak : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunHQorRnD( AddPlayAbility() );

            // The condition checks the current server when the run succeeds. On HQ or R&D, the
            // Runner draws 1 card and gets 1 extra access against HQ or R&D, which lasts until the
            // run ends.
            AddTriggeredAbility( EventTrigger.OnSuccessfulRun )
                .AbilityCondition( dtData =>
                    dtData.GameState.CurrentServer is HQ || dtData.GameState.CurrentServer is RnD )
                .Instruction().Effects( dtData =>
                    new RulesEffect[]
                    {
                        new DrawCardsEffect( PlayerSide.Runner, 1 ),
                        new StateCreationEffect( ModifyAccessAmountState.AgainstHQOrRnD( 1 ), RulesScope.Run )
                    } );
        }
    }
}
