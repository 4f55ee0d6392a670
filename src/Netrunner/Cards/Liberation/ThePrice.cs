/*
 * Defines an event that trashes the top 4 stack cards. It then offers the Runner installs of
 * exactly those cards at 3 credits less, or a pass.
 */
using Netrunner.Engine;
using System.Linq;
using Ability = Netrunner.Engine.Ability;

namespace Netrunner.Cards.Liberation
{
    public class ThePrice : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility()
                .Instruction()
                .Effects(data => new TrashEffect(data.GameState.StackTop(4), true))
                .Instruction()
                .ResolutionTimeActions(ThePriceRta);

            // Finds the trashed cards by matching each TrashRecord's activation data to this
            // invocation, which excludes trashes from other sources this turn. Each card is
            // offered as its NewVersion instance. For example, a 4-credit program would be offered
            // at 1.
            AvailableAction[] ThePriceRta(AbilityInvocationData data) =>
                data.GameState.TurnHistory
                    .Where<TrashRecord>(r => r.AbilityActivationSource?.Data == data)
                    .Select(r => r.TrashedCard.NewVersion)
                    .ToList()
                    .Select(ci => new AvailableAction()
                    {
                        Type = PlayerActionType.InstallRunner
                        , Card1 = ci
                        , CreditCostModifier = -3
                    })
                    .Append(AvailableActionHelpers.AvailableAction_PassPriority())
                    .ToArray();
        }
    }
}
