/*
 * Icebreaker where each break costs 1 credit, breaks one subroutine, and schedules this program to
 * be trashed when the run ends.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using UnityEngine;

namespace Netrunner.Cards.SystemGateway
{
    // Icebreaker
    public class Mayfly : CardRules
    {
        public override void OnInstantiate()
        {
            // Each use registers a delayed trigger for the run scope that fires once on
            // OnRunEnded. The trigger trashes the card stored in
            // DelayedTriggerCreationData.SourceCard, which is the card that created it.
            CardDefinitionUtilities.IcebreakingInstruction( CardDefinitionUtilities.Interface( CardDefinitionUtilities.IcebreakingConditions(
                    AddPaidAbility( Costs.FromCredits( 1 ) )
                    .Description( "Break 1 subroutine. When this run ends, trash this program." )
                    .Tag( AbilityTag.Icebreaking ) ) ), 1 )
                .AutoBreak( 1 )
                .Instruction()
                .RegisterDelayedTrigger(
                    RulesScope.Run,
                    () => CreateDelayedTrigger( EventTrigger.OnRunEnded, TriggerPersistence.FireOnce )
                        .Instruction()
                        .Effects( data =>
                            new TrashEffect( data.SourceAbility.DelayedTriggerCreationData.SourceCard ) ) );

            StandardPumpAbility( 1, 1, RulesScope.Encounter );
        }
    }
}
