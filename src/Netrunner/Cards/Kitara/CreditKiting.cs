/*
 * Playable only after a successful central run this turn; it offers the runner one install from
 * the grip with the cost lowered by 8, or a pass, and then gives 1 tag.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class CreditKiting : CardRules
    {
        public override void OnInstantiate()
        {
            // Play only if you made a central run this turn
            AddPlayCondition(data => data.GameState.TurnHistory.SuccessfulCentralRun());

            AddPlayAbility()
                .Instruction()
                .ResolutionTimeActions(CreditKitingRTA, null)
                .Instruction()
                .Effects(data => new TagsEffect(1));

            // Builds one install action per grip card that can be played or installed, each
            // carrying CreditCostModifier -8, plus a PassPriority action so the runner can
            // decline.
            AvailableAction[] CreditKitingRTA(AbilityInvocationData data)
            {
                return data.GameState.GetGripForPlayOrInstall().Select(ci => new AvailableAction
                {
                    Type = PlayerActionType.InstallRunner,
                    Card1 = ci,
                    CreditCostModifier = -8
                }).Append(new AvailableAction
                {
                    Type = PlayerActionType.PassPriority
                }).ToArray();
            }
        }
    }
}
