/*
 * Defines a paid ability that costs 3 clicks and trashing the card. It gains 4 credits and draws 3
 * cards, then offers up to two install-from-HQ steps and a final step for playing an operation
 * from HQ.
 */
using System;
using Netrunner.Engine;
using System.Linq;
using Netrunner.Protocol;
using UnityEngine;

namespace Netrunner.Cards.Asa_Group  
{
    public class HumanoidResources : CardRules
    {
        public override void OnInstantiate()
        {
            // OnRta records whether the first install step was answered with a pass. If it was,
            // Goto jumps to the "play_op" label and skips the second install step. If it was not,
            // Goto returns an empty label, so the second install step is offered.
            AddPaidAbility(new Costs() {Clicks = 3, TrashThis = true})
                .Description("Gain 4{credit} and draw 3 cards. Install up to 2 cards from HQ. You may play 1 operation from HQ.")
                .Instruction()
                .Effects(data => new RulesEffect[]
                    { new GainCreditsEffect(PlayerSide.Corporation, 4), new DrawCardsEffect(PlayerSide.Corporation, 3)} )
                .Instruction()
                .ResolutionTimeActions(InstallFromHqRTA)
                .OnRta((data, aa) => data.Store("pass", aa.Type == PlayerActionType.PassPriority))
                .Goto(data => data.Retrieve<bool>("pass") ? "play_op" : "")
                .Instruction()
                .ResolutionTimeActions(InstallFromHqRTA)
                .Instruction()
                .Label("play_op")
                .ResolutionTimeActions(PlayOpFromHqRTA);

            // Offers every HQ card as an InstallCorp action, plus a pass option. With an empty
            // hand, passing is the only choice.
            AvailableAction[] InstallFromHqRTA( AbilityInvocationData data )
            {
                var availableActions = data.GameState.HQ.Hand
                    .Select( ci => 
                        new AvailableAction()
                        {
                            Type = PlayerActionType.InstallCorp,
                            Card1 = ci
                        } )
                    .Append( new AvailableAction()
                    {
                        Type = PlayerActionType.PassPriority
                    } );
                return availableActions.ToArray();
            }

            // Offers only HQ cards of type Operation, plus a pass. A hand with no operations
            // therefore yields just the pass.
            AvailableAction[] PlayOpFromHqRTA( AbilityInvocationData data )
            {
                var availableActions = data.GameState.HQ.Hand
                    .Where( card => card.Info.Type == CardType.Operation )
                    .Select( ci => 
                        new AvailableAction()
                        {
                            Type = PlayerActionType.PlayEventOrOp,
                            Card1 = ci
                        } )
                    .Append( new AvailableAction()
                    {
                        Type = PlayerActionType.PassPriority
                    } );
                return availableActions.ToArray();
            }
        }
    }
}
