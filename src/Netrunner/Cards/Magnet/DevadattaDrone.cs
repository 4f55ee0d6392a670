/*
 * Defines a card that gets 2 power counters when installed. On a breach of R&D it may spend one
 * counter to access one more R&D card for the rest of the run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Magnet;

public class DevadattaDrone : CardRules
{
    public override void OnInstantiate()
    {
        CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnInstall), CounterType.Power, 2);
        // The optional trigger fires only when the current server is R&D, and the extra-access
        // state is created only on the paid branch.
        CardDefinitionUtilities.Instruction_NestedCost(AddTriggeredAbility(EventTrigger.OnBreach)
                .Optional()
                .AbilityCondition(data => data.GameState.CurrentServer is RnD),
            data => new Costs()
            {
                PowerCounters = 1
            }).IfPaid()
            .Instruction()
                .Effects(data => new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(1), RulesScope.Run));
    }
}
