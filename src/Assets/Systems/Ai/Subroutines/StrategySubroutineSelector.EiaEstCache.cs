namespace Netrunner.Ai
{
    public static partial class StrategySubroutineSelector
    {
        public sealed class EiaEstCache
        {
        }
    }
}
