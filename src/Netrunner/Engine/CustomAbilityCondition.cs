/*
 * Adapts a plain delegate into an AbilityCondition; Ability.AbilityCondition(Func) builds one with
 * "Generic Function" as its description.
 */
using System;

namespace Netrunner.Engine
{
    public class CustomAbilityCondition : AbilityCondition
    {
        public Func<AbilityInvocationData, bool> ConditionFunc;

        public override bool IsSatisfied(AbilityInvocationData invocationData)
        {
            return ConditionFunc(invocationData);
        }
    }
}
