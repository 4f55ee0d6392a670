/*
 * Holds a named check that decides whether an ability may be used.
 */
namespace Netrunner.Engine
{
    public abstract class AbilityCondition
    {
        public AbilityConditionFlags Flags;
        public string Description;

        public abstract bool IsSatisfied(AbilityInvocationData invocationData);
    }
}
