/*
 * Two client-side setting enums. Never is value 0 in both, so it is their default.
 */
namespace Netrunner.Client
{
    public enum AutoTriggerType
    {
        Never,
        BestGuess,
        Always,
    }

    public enum StopType
    {
        Never,
        Always,
        Bluff,
        IfPossible,
    }
}
