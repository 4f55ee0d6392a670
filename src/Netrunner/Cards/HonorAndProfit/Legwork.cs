using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class Legwork: CardRules
    {
        public override void OnInstantiate()
        {
            //  Play: Run HQ.
            CardDefinitionUtilities.Instruction_RunHQ(AddPlayAbility());

            //  After a successful run on HQ, access 2 additional cards.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).AbilityCondition((data) => data.GameState.CurrentServer is HQ).Instruction()
                .Effects((data) => new StateCreationEffect(ModifyAccessAmountState.AgainstHQ(2), RulesScope.Run));
        }
    }
}
