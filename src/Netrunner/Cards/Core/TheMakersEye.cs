/*
 * The play ability runs R&D. On a successful run against R&D, a run-scoped state modifies the
 * access amount against R&D, with a value of 2.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class TheMakersEye : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_RunRnD(AddPlayAbility());

            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .AbilityCondition(dtData => dtData.GameState.CurrentServer is RnD)
                .Instruction()
                .Effects(dtData => new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(2), RulesScope.Run));
        }
    }
}
