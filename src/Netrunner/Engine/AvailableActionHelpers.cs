/*
 * Builds a new pass-priority available action with no other fields set.
 */
namespace Netrunner.Engine
{
    public static class AvailableActionHelpers
    {
        public static AvailableAction AvailableAction_PassPriority()
        {
            return new AvailableAction { Type = PlayerActionType.PassPriority };
        }
    }
}
