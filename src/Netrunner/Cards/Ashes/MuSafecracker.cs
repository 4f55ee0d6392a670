/*
 * Two optional successful-run triggers, one for HQ and one for R&D. Each pays credits from
 * Stealth-subtype sources only, for one extra access during the run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class MuSafecracker : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Optional()
                .AbilityCondition(data => data.GameState.CurrentServer is HQ)
                .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth))
                .Instructions_NestedCostCredits_Effect(1, dtData => new StateCreationEffect(ModifyAccessAmountState.AgainstHQ(1), RulesScope.Run));

            // The R&D version costs 2 credits while the HQ version costs 1; both add 1 access
            // through a run-scoped ModifyAccessAmountState.
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Optional()
                .AbilityCondition(data => data.GameState.CurrentServer is RnD)
                .CreditSourceRestriction(card => card.GetFinalSubtypes().Contains(Subtype.Stealth))
                .Instructions_NestedCostCredits_Effect(2, dtData => new StateCreationEffect(ModifyAccessAmountState.AgainstRnD(1), RulesScope.Run));
        }
    }
}
