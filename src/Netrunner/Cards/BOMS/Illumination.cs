/*
 * Defines an event that runs R&D. On a successful run while the current server is R&D, it offers
 * three separate chances to install one card from the grip at 1 credit less each.
 */
using System;
using UnityEngine;
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;
using UnityEngine.Networking;

namespace  Netrunner.Cards.BOMS
{
    public class Illumination : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunRnD( AddPlayAbility() );

            // Each of the three instructions calls the same action builder, so the Runner can
            // install up to three cards in total, passing on any step.
            AddTriggeredAbility( EventTrigger.OnSuccessfulRun )
                .AbilityCondition( dtData => dtData.GameState.CurrentServer is RnD )
                .Instruction()
                .ResolutionTimeActions( InstallUpToOneCardFromGripPayingOneLess ) 
                .Instruction()
                .ResolutionTimeActions( InstallUpToOneCardFromGripPayingOneLess ) 
                .Instruction()
                .ResolutionTimeActions( InstallUpToOneCardFromGripPayingOneLess );
        }

        /// <summary>
        /// Builds a fresh list on each call from GetGripForPlayOrInstall. Each card gets a cost
        /// modifier of -1, so a 3-credit card costs 2, and a pass is appended to let the step be
        /// skipped.
        /// </summary>
        private AvailableAction[] InstallUpToOneCardFromGripPayingOneLess( AbilityInvocationData data )
        {
            var availableActions = data.GameState.GetGripForPlayOrInstall()
                .Select( ci => 
                    new AvailableAction()
                    {
                        Type = PlayerActionType.InstallRunner,
                        Card1 = ci,
                        CreditCostModifier = -1
                    } )
                .Append( new AvailableAction()
                {
                    Type = PlayerActionType.PassPriority
                } );

            return availableActions.ToArray();
        }
    }
}
