/*
 * When a run begins and TurnHistory has no RunStartRecord, the runner may look at the top two
 * stack cards. A 1-credit paid ability reveals the top card and then offers to install it.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class PrognosticQLoop : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunBegin)
                .TriggerCondition(data => data.GameState.TurnHistory.None<RunStartRecord>())
                .Optional()
                .Instruction()
                .Effects(data => new LookAtCardEffect(data.GameState.StackTop(2), PlayerSide.Runner, true));

            // OncePerTurn is chained after the reveal and the resolution-time instruction, so it
            // limits the ability as a whole.
            AddPaidAbility(Costs.FromCredits(1))
                .Instruction()
                .Effects(data => new RevealEffect(PlayerSide.Runner, data.GameState.StackTop(1)))
                .Instruction()
                .ResolutionTimeActions(data => PrognosticQLoopRTA(data)).OncePerTurn();

            // StackTop(1) is read again when this runs. A top card that is not a program or
            // hardware, or an empty stack, leaves only PassPriority. CreditCostModifier is not set
            // here.
            AvailableAction[] PrognosticQLoopRTA(AbilityInvocationData data)
            {
                return data.GameState.StackTop(1).Where(ci => ci.IsProgramOrHardware)
                    .Select(ci =>
                        new AvailableAction()
                        {
                            Type = PlayerActionType.InstallRunner,
                            Card1 = ci
                        })
                    .Append(new AvailableAction()
                    {
                        Type = PlayerActionType.PassPriority
                    }).ToArray();
            }
        }
    }
}
