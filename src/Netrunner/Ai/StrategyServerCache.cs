/*
 * Potential reads the cached best action's value, or 0 when Best is null.
 */
namespace Netrunner.Ai {
    public class StrategyServerCache {
        public double Potential => Best?.Value ?? 0;
        public QuantifiedAction Best;
        public PlayerActionType RequiredFinalActionType;
        public int ExtraAccesses;

    }
}
