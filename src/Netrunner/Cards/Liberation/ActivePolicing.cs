/*
 * Defines the play rules for a card. It may be played only if last turn's history shows the Runner
 * trashed a Corporation card or stole an agenda. Playing it offers an install from HQ, then takes
 * one click from the Runner's next turn.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class ActivePolicing : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => {
                return data.GameState.LastTurnHistory
                    .Any((TrashRecord tr) => tr.IsAttributedToPlayer(PlayerSide.Runner) && tr.TrashedCard.Info.Side == PlayerSide.Corporation)
                    || data.GameState.LastTurnHistory.Any<AgendaStolenRecord>();
            });

            // The install choices are every card in HQ plus a pass, so an empty hand still leaves
            // passing. The click penalty in the next instruction applies whatever was chosen.
            AddPlayAbility()
                .Instruction()
                .ResolutionTimeActions(data =>
                    data.GameState.HQ.Hand.Select(ci => new AvailableAction {
                        Type = PlayerActionType.InstallCorp,
                        Card1 = ci
                    }).Append(new AvailableAction {
                        Type = PlayerActionType.PassPriority
                    })
                    .ToArray()
                )
                .Instruction()
                .Effects(data => new ModifyClicksAllottedNextTurnEffect(PlayerSide.Runner, -1));

            // In this Threat(3) variant, the extra click loss applies only if the nested 2-credit
            // cost is paid.
            AddPlayAbility()
                .Threat(3)
                .Instruction_NestedCreditCost(2)
                    .IfPaid()
                .Instruction()
                .Effects(data => new ModifyClicksAllottedNextTurnEffect(PlayerSide.Runner, -1));
        }
    }
}
