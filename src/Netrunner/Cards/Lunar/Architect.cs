/*
 * Registers this card's rules: a static state that forbids trashing whenever the card being
 * trashed is its own source, and two subroutines that each offer the Corporation a list of actions
 * at resolution time. The first shows the top five R&D cards, then offers a cost-free install of
 * any installable one or a pass. The second offers an install from HQ or Archives, or a pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class Architect : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new CannotTrashState(pData => pData.CardToTrash == pData.CardSource));
            
            AddSubroutineAbility("Look at the top 5 cards of R&D. You may install 1 of those cards, ignoring the install cost.")
                .Instruction()
                .Effects(data => new LookAtCardEffect(data.GameState.RnDTop(5), PlayerSide.Corporation))
                .Instruction()
                .ResolutionTimeActions(ArchitectRTA1);

            AvailableAction[] ArchitectRTA1(AbilityInvocationData data)
            {
                // RnDTop(5) is read again when the actions are built rather than reused from the
                // look effect, and cards that are not CorpInstallable get no install action.
                return data.GameState.RnDTop(5).Where(ci => ci.CorpInstallable).Select(ci => new AvailableAction
                {
                    Type = PlayerActionType.InstallCorp,
                    Card1 = ci,
                    IgnoreInstallCosts = true
                }).Append(new AvailableAction{Type = PlayerActionType.PassPriority}).ToArray();
            }
            
            AvailableAction[] ArchitectRTA2(AbilityInvocationData data)
            {
                // HQ cards are listed before Archives cards, and the pass action comes last;
                // unlike the first subroutine, install costs are not waived.
                var actionLibrary = new List<CardInstance>();
                actionLibrary.AddRange(data.GameState.HQ.Hand);
                actionLibrary.AddRange(data.GameState.Archives.Discard);
                
                return actionLibrary.Select(ci => new AvailableAction
                {
                    Type = PlayerActionType.InstallCorp,
                    Card1 = ci
                }).Append(new AvailableAction{Type = PlayerActionType.PassPriority}).ToArray();
            }
            
            AddSubroutineAbility("You may install 1 card from Archives or HQ.")
                .Instruction()
                .ResolutionTimeActions(ArchitectRTA2);
        }
    }
}
