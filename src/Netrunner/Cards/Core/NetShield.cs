/*
 * Optional interrupt that lets the Runner pay 1 credit to prevent 1 net damage. It is offered only
 * when IsRelevant approves the pending effects.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class NetShield : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredInterruptAbility().Optional().RelevanceCondition(IsRelevant)
                .Instructions_NestedCost_Effect(data => Costs.FromCredits(1),
                    data => new PreventDamageEffect(1,DamageType.Net));
        }

        /// <summary>
        /// Relevant only if some pending DamageEffect is preventable net damage with an actual
        /// amount above zero. The turn history must also show no net damage attempted so far this
        /// turn.
        /// </summary>
        private bool IsRelevant(AbilityInvocationData data, List<RulesEffect> effects)
        {
            var sufferingDamage = effects.Any(e =>
            {
                return e is DamageEffect dmg && dmg.mType == DamageType.Net && dmg.ActualAmount > 0 && dmg.mIsPreventable;
            });
            var attemptedDamage = data.GameState.TurnHistory.TotalNetDamageAttempted() > 0;
            return sufferingDamage && !attemptedDamage;
        }
    }
}
