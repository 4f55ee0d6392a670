/*
 * Costs one credit less for each piece of ice on HQ, then runs HQ. A success at HQ creates a
 * run-scoped state that changes HQ access by 2.
 */
using Netrunner.Engine;
namespace Netrunner.Cards.VantagePoint
{
    public class Tailgate : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility_AlwaysActive((card) => new ModifyCardCostState((pd) => 
            {
                // Only this card's own cost changes; with 3 ice on HQ it returns -3.
                if(pd.CardSource == pd.CardToModify)
                {
                    return -pd.GameState.HQ.Ice.Count;
                }
                else
                {
                    return 0;
                }
            }));
            AddPlayAbility().Instruction_RunHQ().LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun)
				.AbilityCondition((data) => data.GameState.CurrentServer is HQ)
				.Instruction()
				.Effects((dtData) => new StateCreationEffect(ModifyAccessAmountState.AgainstHQ(2), RulesScope.Run));
        }
    }
}
