/*
 * At the Runner's turn start, gives the Runner 1 credit if total base link is 2 or more. The check
 * sits on the instruction, not the trigger.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class UnderworldContact : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin).AutoTrigger(AutoTriggerStep.GainCredits).Instruction()
                .InstructionCondition(data => { return data.GameState.GetTotalBaseLink() >= 2; })
                .Effects(_ => { return new GainCreditsEffect(PlayerSide.Runner, 1); });
        }
    }
}
